/*
 * Json is a flat record of rule fields; Json2 adds nothing, so it has exactly GCB's properties,
 * inherited ones included.
 */
namespace Common
{
    public class Json
    {
        public string Value { get; set; }
        public string Reg { get; set; }
        public string Gpo_id { get; set; }
        public string Gpo_name { get; set; }
        public string Original { get; set; }
        public string Type { get; set; }
    }
    public class Json2 : GCB
    {

    }
}
