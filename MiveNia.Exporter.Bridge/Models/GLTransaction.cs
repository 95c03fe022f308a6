/*
 * Maps one general-ledger transaction to and from JSON under camel-case names; the journal entry
 * number is its only key, and its distributions come nested as a list that is null when the JSON
 * omits it.
 */
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace MiveNia.Exporter.Bridge.Models
{
    [BCEndpoint("glTransactions", true)]
    public class GLTransaction : BusinessCentralEntity
    {
        [Key(0), BusinessCentralKey(0), JsonPropertyName("journalEntry")]
        public int Journal_Entry { get; set; }

        /// <summary>
        /// The transaction date is the property tagged FilterDate, and it is read and written
        /// through EdmDateConverter.
        /// </summary>
        [FilterDate, JsonPropertyName("transactionDate"), JsonConverter(typeof(Core.Models.Converters.EdmDateConverter))]
        public DateTime Transaction_Date { get; set; }

        [JsonPropertyName("series")]
        public int Series { get; set; }

        [JsonPropertyName("notes")]
        public string Notes { get; set; }

        [JsonPropertyName("glDistributions")]
        public List<GLDistribution> GLDistributions { get; set; }
    }
}
