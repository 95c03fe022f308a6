using AutoMapper;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Models;

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        // ReverseMap also maps back to the DTO, and that mapping is used when settings are sent
        // for saving. Members are matched by name, so renaming a property on either side breaks
        // the pairing.
        CreateMap<Bridge.Protobuf.BridgeSettingsDTO, BridgeSettings>()
            .ReverseMap();

        // Mapping only goes one way here, because companies are only ever read from the service.
        CreateMap<Bridge.Protobuf.BusinessCentralCompanyDTO, Company>();
    }
}
