/*
 * Pairs a name string with a raw byte array; both properties can be set freely.
 */
namespace SolteRex
{
    //---------------------------------------------------------------------------
    public class ExceptionImage
    {
        public string Name { get; set; }
        public byte[] Value { get; set; }
    }
}
