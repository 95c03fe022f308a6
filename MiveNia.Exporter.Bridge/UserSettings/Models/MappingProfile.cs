/*
 * AutoMapper profile that links request DTOs, database rows, configuration options and company
 * records, and converts dates to and from protobuf Timestamp.
 */
using AutoMapper;

using Google.Protobuf.WellKnownTypes;

using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Bridge.UserSettings.Models.Db;

namespace MiveNia.Exporter.Bridge.UserSettings.Models
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            // Endpoint fields and ChangedOn are ignored, so a save request cannot change them. The
            // service sets ChangedOn itself.
            CreateMap<BridgeSettingsDTO, BridgeSettings>()
                .ForMember(dest => dest.Scheme, opt => opt.Ignore())
                .ForMember(dest => dest.HostName, opt => opt.Ignore())
                .ForMember(dest => dest.ApiVersion, opt => opt.Ignore())
                .ForMember(dest => dest.ConnectorPath, opt => opt.Ignore())
                .ForMember(dest => dest.ConnectorVersion, opt => opt.Ignore())
                .ForMember(dest => dest.ChangedOn, opt => opt.Ignore());

            CreateMap<BridgeOptions, BridgeSettingsDTO>();

            // Maps both ways between rows and options. The service uses the options-to-row
            // direction to seed a row before applying the request.
            CreateMap<BridgeSettings, BridgeOptions>()
                .ReverseMap();

            // Fields are matched by name. Company.SystemVersion has no counterpart named in this
            // profile.
            CreateMap<Company, BusinessCentralCompanyDTO>();

            // StartDate travels as a protobuf Timestamp holding the calendar date at UTC midnight.
            CreateMap<DateTime?, Timestamp>()
                .ConvertUsing(s => s.HasValue ? Timestamp.FromDateTime(DateTime.SpecifyKind(s.Value, DateTimeKind.Utc)) : null);
            // ToDateTime returns a UTC-kind DateTime. A date sent as midnight UTC comes back as
            // the same calendar date.
            CreateMap<Timestamp, DateTime?>()
                .ConvertUsing(s => s == null ? null : s.ToDateTime());
        }
    }
}
