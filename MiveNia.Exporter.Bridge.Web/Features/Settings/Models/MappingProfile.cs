using AutoMapper;
using Google.Protobuf.WellKnownTypes;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Models;

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        // ReverseMap also maps back to the DTO, and that mapping is used when settings are sent
        // for saving. Members are matched by name, so renaming a property on either side breaks
        // the pairing.
        // The start date travels as a UTC timestamp of the picked calendar date. Protobuf strings
        // refuse null, so unset members are left at their empty default when sending.
        CreateMap<Bridge.Protobuf.BridgeSettingsDTO, BridgeSettings>()
            .ForMember(d => d.StartDate, o => o.MapFrom(s => s.StartDate == null ? (DateTime?)null : s.StartDate.ToDateTime()))
            .ReverseMap()
            .ForMember(d => d.StartDate, o => o.MapFrom(s => s.StartDate.HasValue ? Timestamp.FromDateTime(DateTime.SpecifyKind(s.StartDate.Value, DateTimeKind.Utc)) : null))
            .ForAllMembers(o => o.Condition((s, d, m) => m != null));

        // Mapping only goes one way here, because companies are only ever read from the service.
        CreateMap<Bridge.Protobuf.BusinessCentralCompanyDTO, Company>();
    }
}
