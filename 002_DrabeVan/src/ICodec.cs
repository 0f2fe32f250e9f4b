/*
 * Pairs a string Encode with a Decode that takes its encoded output.
 */
namespace DrabeVan
{
    public interface ICodec
    {
        string Encode(string data);
        string Decode(string encodedData);
    }
}
