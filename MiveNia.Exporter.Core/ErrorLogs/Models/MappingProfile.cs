/*
 * AutoMapper profile that turns ErrorLog rows into protobuf ErrorLog messages.
 */
using AutoMapper;
using Google.Protobuf.WellKnownTypes;

namespace MiveNia.Exporter.Core.ErrorLogs.Models;

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        CreateMap<ErrorLog, Protobuf.ErrorLog>()
            .ForMember(d => d.Timestamp, opt => opt.MapFrom(s => Timestamp.FromDateTimeOffset(s.Timestamp)))
            .ForMember(d => d.ExternalId, opt => opt.NullSubstitute(string.Empty))
            .ForMember(d => d.InternalId, opt => opt.NullSubstitute(string.Empty))
            .ForMember(d => d.EntityType, opt => opt.NullSubstitute(string.Empty));
    }
}
