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
        CreateMap<NewCompany, NewCompanyDTO>();

        CreateMap<CompanyDTO, Company>();

        CreateMap<IntegrationDTO, Integration>();

        CreateMap<RemoveCompany, RemoveCompanyRequest>();

        CreateMap<InitializationStatusDTO, InitializationStatus>();
    }
}
