/*
 * Delegate types for custom JSON export, where a value is written through a JsonWriter, and for
 * custom import, where an input value is converted into a target value. It also has a factory that
 * creates JsonData, and metadata noting whether a member is a field and what its type is.
 */
using System;


namespace LitJson
{
    struct PropertyMetadata {
        public bool       IsField;
        public Type       Type;
    }

    internal delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

    internal delegate object ImporterFunc (object input);
    public delegate TValue ImporterFunc<TJson,TValue>(TJson input);

    public delegate JsonData WrapperFactory ();
}
