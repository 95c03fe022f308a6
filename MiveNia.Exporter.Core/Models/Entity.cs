/*
 * Exposes any public property by name through reflection, and an unknown name returns null.
 */
namespace MiveNia.Exporter.Core.Models
{
    public class Entity
    {
        public object this[string propertyName] => this.GetType().GetProperty(propertyName)?.GetValue(this);
    }
}
