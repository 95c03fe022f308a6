/*
 * Registers an AutoMapper map from the protobuf Job message to the web Job model; only the two
 * fire times need explicit rules, and every other member is matched by name.
 */
using AutoMapper;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Models;

/// <summary>
/// Maps the protobuf job; an absent timestamp becomes null.
/// </summary>
public class MappingProfile : Profile
{
    public MappingProfile()
    {
        // A protobuf timestamp is converted with ToDateTimeOffset, and the null check runs first
        // so that no conversion is attempted on an absent timestamp.
        CreateMap<Protobuf.Job, Job>()
            .ForMember(dest => dest.NextFireTime, opt => opt.MapFrom(src => src.NextFireTime == null ? (DateTimeOffset?)null : src.NextFireTime.ToDateTimeOffset()))
            .ForMember(dest => dest.PreviousFireTime, opt => opt.MapFrom(src => src.PreviousFireTime == null ? (DateTimeOffset?)null : src.PreviousFireTime.ToDateTimeOffset()));
    }
}
