/*
 * A plain title and value pair; nothing here constrains either.
 */
namespace Core.Models
{
    public class ConfigItem
    {
        public string Title { get; set; }
        public string Value { get; set; }
    }
}
