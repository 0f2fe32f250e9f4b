/*
 * Part of a direction symbol: its start, a link or its end.
 */
namespace Survivor
{
    public enum SymbolDirectType
    {
        Start,
        Link,
        End,
    }
}
