/*
 * Turns an object graph into a flat byte list by reflection. For each object, ClassToBytes writes
 * one header followed by its simple property values, then walks its complex properties. A property
 * whose type name contains "Collection" gets a header at the same level and one record per
 * element. Any other non-null object is written recursively one level deeper, and a null one
 * leaves only a header. Nesting is carried by each header's level value rather than by enclosing
 * lengths, and ToBytes starts the walk at level 0.
 */
using ESIBase43;
using ESIParser;
using ESIBase;
using System.Collections.Generic;
using System.Linq;
using static ESIBase.Utils;
using System.Reflection;
using System.Runtime.InteropServices;
using System;
using System.Text;

namespace ESIBase43
{
    public static class ESIDataWriter
    {


        /// <summary>
        /// An object's bytes are its header and simple values, then each complex property's bytes
        /// in the order GetSerializationInfo lists them. Properties whose getter takes parameters,
        /// such as indexers, are skipped.
        /// </summary>
        public static List<byte> ClassToBytes(object propertyClass, int level)
        {
            var byteList = new List<byte>();
           
            // complexProperties is filled even when this object's own header is suppressed for a
            // dataNone type, so its children are still written.
            WriteHeaderAndSimpleProperties(propertyClass, level, byteList, out var complexProperties);

            //complex properties copied
            foreach (var info in complexProperties.Where(info => info.GetterTakesNoParameters()))
            {
                WriteComplexProperties(propertyClass, level, info, byteList);
            }

            return byteList;
        }

        private static void WriteComplexProperties(object propertyClass, int level, PropertyInfo property, List<byte> byteList)
        {
            TypeInfo valtype = property.PropertyType.GetTypeInfo();

            // Collections are recognised only by the type's full name. Their header goes at the
            // current level, not level + 1.
            if (valtype.FullName.Contains("Collection"))
            {
                WriteCollection(byteList, propertyClass, level, property, valtype);
                return;
            }

            var val = property.GetValue(propertyClass);
            // A non-null object nests one level deeper by recursing through ClassToBytes.
            if (val != null)
            {
                byteList.AddRange(ClassToBytes(val, level + 1));
                return;
            }

            //Might have null value but still needs a class with 0 count with byte type
            var header = new ESIDataDefinitions.Header(level + 1, valtype);
            // Nothing is added to Length here, so the record carries only what the Header
            // constructor sets for this type.
            byteList.AddRange(WriteHeader(header));
        }

        /// <summary>
        /// Only the header is written when the value is null or is not an
        /// IEnumerable&lt;object&gt;. By C# variance rules, that includes collections of value
        /// types such as ObservableCollection&lt;int&gt;.
        /// </summary>
        public static void WriteCollection(List<byte> byteList, object propertyClass, int level, PropertyInfo property,
            TypeInfo valtype)
        {
            byteList.AddRange(
                WriteHeader(new ESIDataDefinitions.Header(level, valtype)));

            //for collection type
            if (!(property.GetValue(propertyClass) is IEnumerable<object> items)) return;

            // The element kind comes from the property type's first generic argument, not from
            // each item.
            var genericType = valtype.GetGenericArguments()[0];
            foreach (var item in items)
            {
                // Element types in a System namespace get their own header plus a primitive value.
                // Other types are serialized as nested objects.
                if (genericType.FullName.StartsWith("System"))
                {
                    var header = new ESIDataDefinitions.Header(level + 1, genericType);
                    // The length added is the UTF-8 byte count of the text that WritePrimitiveType
                    // writes after its 4-byte count.
                    header.Length += Encoding.UTF8.GetByteCount(item.ToString());

                    // Example: a string item "abc" adds 3 and then 4 to Length, for 7 in all.
                    if (genericType.FullName.Contains("String") || genericType.FullName.Contains("Bytes"))
                        header.Length += Marshal.SizeOf(typeof(Int32)); //sizeof(int) stored first or byte list

                    byteList.AddRange(WriteHeader(header));

                    //in collection eacst class also write the primitives like Int32 itself
                    byteList.AddRange(WritePrimitiveType(item, genericType));
                }
                else
                {
                    byteList.AddRange(ClassToBytes(item, level + 1));
                }
            }
        }

        /// <summary>
        /// The simple-property bytes are gathered into a separate list first, because the header
        /// must precede them but its Length is only known afterwards.
        /// </summary>
        public static void WriteHeaderAndSimpleProperties(object propertyClass, int level, List<byte> byteList,
            out IList<PropertyInfo> complexProperties)
        {
            var type = propertyClass.GetType();
            DatSerializationInfoGetter.GetSerializationInfo(type, out PropertyInfo[] allProperties,
                out var simpleProperties, out complexProperties);

            var basicBytes = new List<byte>();

            if (type == typeof(Description))
            {
                AddDeviceModuleAndGroupCount(propertyClass, allProperties, basicBytes);
            }
            

            foreach (var info in simpleProperties.Where(p => p.GetterTakesNoParameters()))
            {
                basicBytes.AddRange(WritePrimitiveType(info.GetValue(propertyClass), info.PropertyType));
            }

            var basicsHeader = new ESIDataDefinitions.Header(level, type);
            // A type mapped to dataNone writes no header and drops its simple values, though the
            // out list is already set for the caller.
            if (basicsHeader.Type == (ushort)ESIDataDefinitions.DataType.dataNone)
                return;

            // Example: two Int32 properties and one Boolean add 4 + 4 + 1 = 9 to Length.
            basicsHeader.Length += basicBytes.Count;
            byteList.AddRange(WriteHeader(basicsHeader));
            byteList.AddRange(basicBytes);
        }

        /// <summary>
        /// Appends one Int32 count for each of the devices, groups and modules properties, in the
        /// order they appear in allProperties. A null value, a value of another type (the as cast
        /// yields null) or an empty list writes 0.
        /// </summary>
        private static void AddDeviceModuleAndGroupCount(object propertyClass, PropertyInfo[] allProperties, List<byte> basicBytes)
        {
            foreach (var info in allProperties.Where(p => p.GetterTakesNoParameters()))
            {
                if (info.Name.CompareIgnoreCase("devices"))
                {
                    var devices = info.GetValue(propertyClass) as Devices;
                    if (devices?.Device?.Count > 0)
                    {
                        basicBytes.AddRange(WritePrimitiveType(devices.Device.Count, typeof(int)));

                    }
                    else
                    {
                        basicBytes.AddRange(WritePrimitiveType(0, typeof(int)));
                    }
                }

                if (info.Name.CompareIgnoreCase("groups"))
                {
                    var groups = info.GetValue(propertyClass) as Groups;
                    if (groups?.Group?.Count > 0)
                    {
                        basicBytes.AddRange(WritePrimitiveType(groups.Group.Count, typeof(int)));
                    }
                    else
                    {
                        basicBytes.AddRange(WritePrimitiveType(0, typeof(int)));
                    }
                }

                if (info.Name.CompareIgnoreCase("modules"))
                {
                    var modules = info.GetValue(propertyClass) as Modules;
                    if (modules?.Module?.Count > 0)
                    {
                        basicBytes.AddRange(WritePrimitiveType(modules.Module.Count, typeof(int)));
                    }
                    else
                    {
                        basicBytes.AddRange(WritePrimitiveType(0, typeof(int)));
                    }
                }
            }
        }

        /// <summary>
        /// This is the extension entry point, and the root object is written at level 0.
        /// </summary>
        public static List<byte> ToBytes(this object propertyClass)
        {
            return ClassToBytes(propertyClass, 0);
        }

        /// <summary>
        /// Encodes one value with BitConverter in the machine's byte order. Byte collections and
        /// strings become a 4-byte count followed by the data, enums and Int32/UInt32 take 4 bytes,
        /// and Boolean takes 1. A null string or a non-byte value for a byte collection writes a
        /// zero count, and any other type writes nothing.
        /// </summary>
        public static List<byte> WritePrimitiveType(object val, Type varType)
        {
            var byteList = new List<byte>();

            var valtype = varType.FullName;
            if (valtype.Contains("Collection") && valtype.Contains("Byte"))
            {
                if (val is IEnumerable<byte> dataBytes)
                {
                    var cntBytes = BitConverter.GetBytes(dataBytes.Count());
                    byteList.AddRange(cntBytes);
                    byteList.AddRange(dataBytes);
                }
                else
                {
                    byteList.AddRange(BitConverter.GetBytes(0));
                }
            }
            else if (varType.IsEnum)
            {
                // The boxed enum is unboxed as int, so its underlying type must be int for the
                // cast to succeed.
                byteList.AddRange(BitConverter.GetBytes((int)val));
            }
            else
            {
                switch (varType.Name)
                {
                    case "String":
                        if (val != null)
                        {
                            var count = BitConverter.GetBytes(((string)val).Length);
                            var strBytes = Encoding.UTF8.GetBytes((string)val);
                            byteList.AddRange(count);
                            byteList.AddRange(strBytes);
                        }
                        else
                            byteList.AddRange(BitConverter.GetBytes(0));
                        break;
                    case "UInt32":
                        byteList.AddRange(BitConverter.GetBytes((UInt32)val));
                        break;
                    case "Int32":
                        byteList.AddRange(BitConverter.GetBytes((int)val));
                        break;
                    case "Boolean":
                        byteList.AddRange(BitConverter.GetBytes((bool)val));
                        break;
                }
            }

            return byteList;
        }


        /// <summary>
        /// Each InsertRange offset equals the bytes already present, so this lays out Length, Type
        /// and Level back to back, as plain appends would. Each field's width follows its Header
        /// field type.
        /// </summary>
        public static List<byte> WriteHeader(ESIDataDefinitions.Header header)
        {
            var byteList = new List<byte>(0);

            //to prevent double addition, first check length then type
            byte[] byteArr = BitConverter.GetBytes(header.Length);
            byte[] dataTypes = BitConverter.GetBytes(header.Type);
            byte[] levelBytes = BitConverter.GetBytes(header.Level);

            byteList.InsertRange(0, byteArr);
            byteList.InsertRange(byteArr.Length, dataTypes);
            byteList.InsertRange(byteArr.Length + dataTypes.Length, levelBytes);

            return byteList;
        }
    }
}
