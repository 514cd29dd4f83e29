/*
 * Declares shared JSON helpers: a parse-context enum, member metadata recording the member, its
 * type and whether it is a field, and delegate types.
 */
using System;

using System.Reflection;

namespace LitJson {
    internal enum Condition {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}

namespace LitJson {
    internal struct PropertyMetadata {
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }

    /// <summary>
    /// Exporter and importer delegates each come in a public generic form and an internal
    /// object-typed form.
    /// </summary>
    public delegate void ExporterFunc <T>   (T obj, JsonWriter writer);
    internal delegate void ExporterFunc       (object obj, JsonWriter writer);

    public delegate TValue ImporterFunc<TJson, TValue>   (TJson input);
    internal delegate Object ImporterFunc                (Object input);

    public delegate IJsonWrapper WrapperFactory ();
}
