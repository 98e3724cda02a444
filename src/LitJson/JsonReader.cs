/*
 * Condition lists the states a reader can be in, and JsonToken lists every kind of token a reader
 * reports, from structure markers to typed values and null.
 */
namespace LitJson
{
    enum Condition {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }


    public enum JsonToken {
        None,
        ObjectStart,
        PropertyName,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        Int,
        Long,
        Float,
        Double,
        String,
        Boolean,
        Null
    }
}
