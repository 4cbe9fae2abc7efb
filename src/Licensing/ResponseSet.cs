/*
 * Result shape that WebService deserializes from server replies and fills in on errors.
 */
namespace Licensing
{
    public class ResponseSet
    {

        public bool Success { get; set; }
        public int NumValue { get; set; }
        public string Message { get; set; }
    }
}
