/*
 * AutoMapper profile that maps InitializationStatus to InitializationStatusDTO, replacing a null
 * ErrorMessage with an empty string.
 */
using AutoMapper;
using MiveNia.Exporter.Protobuf;

namespace MiveNia.Exporter.Core;

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        CreateMap<InitializationStatus, InitializationStatusDTO>()
            .ForMember(d => d.ErrorMessage, opt =>
            {
                opt.NullSubstitute(string.Empty);
            });
    }
}
