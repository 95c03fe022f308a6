/*
 * Base for exported records that works out its own identity from key attributes. GP key values are
 * read through the indexer and joined into InternalId. BC key values keep their original objects,
 * and EntityType is found by matching the runtime class name against the EntityType enum.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Models;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.Models
{
	public abstract class BusinessCentralEntity : Entity, IBusinessCentralEntity
	{
		/// <summary>
		/// Left out of the JSON while it still holds Guid.Empty, so records without a Business
		/// Central id send no systemId.
		/// </summary>
		[JsonPropertyName("systemId")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public Guid Business_Central_Id { get; set; }

		/// <summary>
		/// Joins the GP key values in the order GetKeyNames returns them, so keys C100 and SHIP
		/// give "C100|SHIP".
		/// </summary>
		[JsonIgnore]
		public string InternalId => string.Join('|', GPKeyValues);

		/// <summary>
		/// If no enum member has the class's name, FirstOrDefault gives the enum's default value.
		/// </summary>
		[JsonIgnore]
		public EntityType EntityType
			=> Enum.GetValues(typeof(EntityType))
				.OfType<EntityType>()
				.FirstOrDefault(z => z.ToString() == GetType().Name);

		[JsonIgnore]
		public string EntityTypeName => EntityType.ToString();

		[JsonIgnore]
		public string[] GPKeyValues
			=> KeyAttribute.GetKeyNames(GetType()).Select(z => this[z]!.ToString()!).ToArray();

		[JsonIgnore]
		public object[] BCKeyValues
			=> BusinessCentralKeyAttribute.GetKeyNames(GetType()).Select(z => this[z]!).ToArray();
	}
}
