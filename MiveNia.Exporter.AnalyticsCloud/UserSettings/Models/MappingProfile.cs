using AutoMapper;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Db;

namespace MiveNia.Exporter.AnalyticsCloud.UserSettings.Models
{
    /// <summary>
    /// Maps the settings between the gRPC DTO, the stored row and the options.
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            // The row's id and sync interval come from the current options, not from the client;
            // ChangedOn is set by the server.
            CreateMap<AnalyticsCloudSettingsDTO, AnalyticsCloudSettings>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.SystemSyncIntervalSeconds, opt => opt.Ignore())
                .ForMember(dest => dest.ChangedOn, opt => opt.Ignore());

            CreateMap<AnalyticsCloudOptions, AnalyticsCloudSettingsDTO>();

            CreateMap<AnalyticsCloudSettings, AnalyticsCloudOptions>()
                .ReverseMap();
        }
    }
}
