using AutoMapper;
using MiveNia.Exporter.Protobuf;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

/// <summary>
/// The maps rely on matching property names between the models and the protobuf messages, so a
/// rename on either side silently leaves the field unset.
/// </summary>
public class MappingProfile : Profile
{
    public MappingProfile()
    {
        // Protobuf string setters refuse null, so fields left empty keep their defaults.
        CreateMap<NewCompany, NewCompanyDTO>()
            .ForAllMembers(o => o.Condition((s, d, m) => m != null));

        CreateMap<CompanyDTO, Company>();

        CreateMap<IntegrationDTO, Integration>();

        CreateMap<RemoveCompany, RemoveCompanyRequest>();

        CreateMap<InitializationStatusDTO, InitializationStatus>();
    }
}
