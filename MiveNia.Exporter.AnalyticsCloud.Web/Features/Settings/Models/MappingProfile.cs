using AutoMapper;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        // ReverseMap maps in both directions: from the DTO after a load and to the DTO for a save.
        // Protobuf strings refuse null, so unset members are left at their empty default when
        // sending.
        CreateMap<AnalyticsCloudSettingsDTO, AnalyticsCloudSettings>()
            .ReverseMap()
            .ForAllMembers(o => o.Condition((s, d, m) => m != null));
    }
}
