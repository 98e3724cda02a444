/*
 * Grammar symbols for the JSON parser. Numbering starts at 65536, above every 16-bit char value,
 * so a symbol never equals a character code.
 */
namespace LitJson
{
    enum ParserToken {
        None = 65536,
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,
        End,
        Epsilon
    }
}
