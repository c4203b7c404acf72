using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZuiOSLib
{
    /// <summary>
    /// Lets a BinaryFormatter that reads a project or vector layer file, which may come from someone
    /// else, make only the types such files hold: the program's own (ZuiOSLib, IxbeRix), enums, and
    /// the framework collections and drawing values their classes store. Any other type stops the
    /// read with a SerializationException. Assemblies are found by name alone, as the formatter's
    /// own binding finds them, so files saved by another version still open.
    /// </summary>
    public class ProjectSerializationBinder : SerializationBinder
    {
        static readonly HashSet<Assembly> OwnAssemblies = new HashSet<Assembly> { typeof(PrideNixProject).Assembly, typeof(IxbeRix.VectorLayer).Assembly };

        static readonly HashSet<string> FrameworkTypes = new HashSet<string>
        {
            "System.Guid", "System.Collections.ArrayList",
            "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2",
            "System.Collections.Generic.SortedDictionary`2", "System.Collections.Generic.SortedDictionary`2+KeyValuePairComparer", "System.Collections.Generic.TreeSet`1",
            "System.Collections.Generic.GenericComparer`1", "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.ObjectEqualityComparer`1", "System.Collections.Generic.EnumEqualityComparer`1",
            "System.Drawing.Color", "System.Drawing.Point", "System.Drawing.PointF", "System.Drawing.Size",
            "System.Drawing.Rectangle", "System.Drawing.RectangleF", "System.Drawing.Bitmap",
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, name => Assembly.Load(name.Name), null);
            if (type == null || !Allowed(type))
                throw new SerializationException("A project file cannot hold the type " + typeName);
            return type;
        }

        static bool Allowed(Type type)
        {
            if (type.IsArray)
                return Allowed(type.GetElementType());
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return Allowed(type.GetGenericTypeDefinition()) && Array.TrueForAll(type.GetGenericArguments(), Allowed);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || OwnAssemblies.Contains(type.Assembly) || FrameworkTypes.Contains(type.FullName);
        }
    }
}
