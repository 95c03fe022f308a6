/*
 * Form model for the export and its AutoMapper mapping into the protobuf request.
 */
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using Google.Protobuf.WellKnownTypes;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Models;

public class EventHistory
{
    /// <summary>
    /// Defaults to January 1 of the previous year in local time; in year N it is January 1 of N-1.
    /// </summary>
    [Required]
    public DateTime? StartDate { get; set; } = new DateTime(DateTime.Now.Year - 1, 1, 1);
}

public class MappingProfile : Profile
{
    public MappingProfile()
    {
        // Timestamp.FromDateTime rejects non-UTC values, hence ToUniversalTime first; a null
        // StartDate maps as default(DateTime).
        CreateMap<EventHistory, ExportEventHistoryRequest>()
            .ForMember(d => d.StartDate,
                opt => opt.MapFrom(
                    s => Timestamp.FromDateTime(s.StartDate.GetValueOrDefault().ToUniversalTime())));
    }
}
