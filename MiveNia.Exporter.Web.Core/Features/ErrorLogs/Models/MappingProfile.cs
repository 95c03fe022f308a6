/*
 * AutoMapper profile that copies protobuf error logs into the display model. It converts the
 * protobuf timestamp to a DateTimeOffset and to a culture-dependent local short date-time string
 * in "g" format.
 */
using AutoMapper;
using MiveNia.Exporter.Protobuf;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        CreateMap<Protobuf.ErrorLog, ErrorLog>()
            .ForMember(dest => dest.Timestamp, opt => opt.MapFrom(src => src.Timestamp.ToDateTimeOffset()))
            .ForMember(dest => dest.FormattedTime, opt => opt.MapFrom(src => src.Timestamp.ToDateTimeOffset().ToLocalTime().ToString("g")));
    }
}
