/*
 * JsonType names the kinds of value a JSON node can hold. IJsonWrapper is a node that is at once
 * enumerable, a list and an ordered dictionary, so one object can stand for a JSON array or a JSON
 * object. It adds type tests, typed getters and setters, and serialisation either to a string or
 * through a JsonWriter.
 */
using System.Collections;
using System.Collections.Specialized;


namespace LitJson
{
    public enum JsonType {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Float,
        Double,
        Boolean
    }


    /// <summary>
    /// Taking both IList and IOrderedDictionary lets array items be reached by index and object
    /// members by key, with keys kept in insertion order.
    /// </summary>
    public interface IJsonWrapper : IEnumerable, IList, ICollection, IDictionary, IOrderedDictionary
    {
        bool IsArray   { get; }
        bool IsBoolean { get; }
        bool IsFloat   { get; }
        bool IsDouble  { get; }
        bool IsInt     { get; }
        bool IsLong    { get; }
        bool IsObject  { get; }
        bool IsString  { get; }

        bool     GetBoolean ();
        float    GetFloat ();
        double   GetDouble ();
        int      GetInt ();
        JsonType GetJsonType ();
        long     GetLong ();
        string   GetString ();

        void SetBoolean  (bool val);
        void SetFloat    (float val);
        void SetDouble   (double val);
        void SetInt      (int val);
        void SetJsonType (JsonType type);
        void SetLong     (long val);
        void SetString   (string val);

        string ToJson ();
        void   ToJson (JsonWriter writer);
    }
}
