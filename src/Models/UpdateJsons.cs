/*
 * Data holder with one string property, Tag_name.
 */
namespace IXTANEX.Models
{
    public class UpdateJsons
    {
        public string Tag_name { get; set; }
    }
}
