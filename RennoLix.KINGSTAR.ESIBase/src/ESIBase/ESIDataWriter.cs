namespace ESIBase
{

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using static ESIDataDefinitions;
    using RennoLix.KINGSTAR.AppCore;
    using ESIParser;

    public static class ESIDataWriter
    {
        /// <summary>
        /// Writes one object as a header plus its primitive fields, then its complex properties in
        /// order at deeper levels. The output order is the parent-first order that the reader
        /// expects.
        /// </summary>
        public static List<byte> ClassToBytes(object propertyClass, int level)
        {
            List<byte> byteList = new List<byte>();
            WriteHeaderAndSimpleProperties(propertyClass, level, byteList, out var complexProperties);

            foreach (var property in complexProperties.Where(info => info.GetterTakesNoParameters()))
            {
                WriteComplexProperties(propertyClass, level, property, byteList);
            }
            return byteList;
        }

        # region helper functions

        private static void WriteComplexProperties(object propertyClass, int level, PropertyInfo property, List<byte> byteList)
        {
            TypeInfo ptype = property.PropertyType.GetTypeInfo();

            // A collection is detected only by the text "Collection" in the type name, so List<T>
            // and arrays take the single-child branch.
            if (ptype.FullName.Contains("Collection"))
            {
                // If the list is empty, we still need to write out the header, otherwise it will be skipped.
                WriteCollection(byteList, propertyClass, level, property, ptype);
            }
            else
            {
                // If there is a portion of the class that hasn't been instantiated, just write it as an empty header.
                // This is likely for a fixed structure, with potential lists and other information up the entire structure.
                var childClass = property.GetValue(propertyClass);
                if (childClass != null)
                {
                    byteList.AddRange(ClassToBytes(childClass, level + 1));
                }
                else
                {
                    // A null child is still written as a header with no payload, so the reader can
                    // create an empty placeholder and keep the later levels lined up.
                    Header nullHeader = new Header(level + 1, ptype);
                    byteList.AddRange(WriteHeader(nullHeader));
                }
            }
        }

        public static void WriteCollection(List<byte> byteList, object propertyClass, int level, PropertyInfo property,
            TypeInfo valtype)
        {
            // The collection header sits at the owner's level and its items one level deeper. This
            // matches the reader, where the array record attaches to curObject and items use
            // baseObject.
            byteList.AddRange(WriteHeader(new Header(level, valtype)));

            var items = property.GetValue(propertyClass) as IEnumerable<object>;
            if (items != null)
            {
                var listType = valtype.GetGenericArguments()[0];
                foreach (var item in items)
                {
                    // String items are written as header plus length plus text. Header length adds
                    // the UTF-8 byte count and 4, so "abc" gives HEADER + 3 + 4.
                    if (listType.FullName == "System.String")
                    {
                        Header nextHeader = new Header(level + 1, listType);
                        // The added length counts the UTF-8 bytes that WritePrimitiveType emits,
                        // so the header length matches the bytes written.
                        nextHeader.Length += Encoding.UTF8.GetByteCount(item.ToString());
                        nextHeader.Length += Marshal.SizeOf(typeof(int));
                        byteList.AddRange(WriteHeader(nextHeader));
                        byteList.AddRange(WritePrimitiveType(item, listType));
                    }
                    else
                    {
                        byteList.AddRange(ClassToBytes(item, level + 1));
                    }

                }
            }

            // The same property is read again for int and uint element types, which
            // IEnumerable<object> does not match because of boxing. Each number becomes its own
            // record with 4 payload bytes.
            if (property.GetValue(propertyClass) is IEnumerable<int> items2)
            {
                foreach (var item in items2)
                {
                    Add32bitItem<int>(item, byteList, level, typeof(int));
                }
            }

            if (property.GetValue(propertyClass) is IEnumerable<uint> items3)
            {
                foreach (var item in items3)
                {
                    Add32bitItem<uint>(item, byteList, level, typeof(uint));
                }
            }
        }

        private static void Add32bitItem<T>(T item, List<byte> byteList, int level, Type listType)
        {
            Header nextHeader = new Header(level + 1, listType);
            nextHeader.Length += 4;
            byteList.AddRange(WriteHeader(nextHeader));
            byteList.AddRange(WritePrimitiveType(item, listType));
        }

        /// <summary>
        /// This function sets the complexProperties list.
        /// It takes advantage of a change with ESI Parser where the order of the simple/primitive
        /// types to serialize is perserved and in the correct order.
        /// </summary>
        public static void WriteHeaderAndSimpleProperties(object propertyClass, int level, List<byte> byteList, out IList<PropertyInfo> complexProperties)
        {
            // Get the type and get the properties. The properties are segregated by the type. Primitive
            // types are simple, have no children and are later written after the header. Remaining value
            // types, like lists and structures are sent back as complex.
            Type classType = propertyClass.GetType();
            DatSerializationInfoGetter.GetSerializationInfo(classType, out
                var serializedProperties, out var primitiveTypes, out complexProperties);
            List<byte> basicBytes = new List<byte>();

            // Description gets device, group and module counts written as leading primitive
            // fields, each 4 bytes and 0 when absent, before its ordinary primitives.
            if (classType == typeof(Description))
            {
                AddDeviceModuleAndGroupCount(propertyClass, serializedProperties, basicBytes);
            }

            // Loop over the primitive properties and get the bytes and add them to a different collection.
            // This is needed because we need to know the length of the serialized object to put in the header.
            foreach (var property in primitiveTypes.Where(p => p.GetterTakesNoParameters()))
            {
                basicBytes.AddRange(WritePrimitiveType(property.GetValue(propertyClass), property.PropertyType));
            }

            Header header = new Header(level, classType);
            // A type with no record code writes nothing at all, not even a header, but its complex
            // properties are still written by the caller.
            if (header.Type == 0)
            {
                return;
            }
            header.Length += basicBytes.Count;
            byteList.AddRange(WriteHeader(header));
            byteList.AddRange(basicBytes);
        }

        private static void AddDeviceModuleAndGroupCount(object propertyClass,
            PropertyInfo[] allProperties, List<byte> basicBytes)
        {
            foreach (var property in allProperties.Where(p => p.GetterTakesNoParameters()))
            {
                if (property.Name.CompareIgnoreCase("devices"))
                {
                    var devices = property.GetValue(propertyClass) as Devices;
                    if (devices != null && (devices.Device?.Count ?? 0) > 0)
                    {
                        basicBytes.AddRange(WritePrimitiveType(devices.Device.Count, typeof(int)));
                    }
                    else
                    {
                        basicBytes.AddRange(WritePrimitiveType(0, typeof(int)));
                    }
                }

                if (property.Name.CompareIgnoreCase("groups"))
                {
                    var groups = property.GetValue(propertyClass) as Groups;
                    if (groups != null && (groups.Group?.Count ?? 0) > 0)
                    {
                        basicBytes.AddRange(WritePrimitiveType(groups.Group.Count, typeof(int)));
                    }
                    else
                    {
                        basicBytes.AddRange(WritePrimitiveType(0, typeof(int)));
                    }
                }

                if (property.Name.CompareIgnoreCase("modules"))
                {
                    var modules = property.GetValue(propertyClass) as Modules;
                    if (modules != null && (modules.Module?.Count ?? 0) > 0)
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

        public static List<byte> WritePrimitiveType(object val, Type varType)
        {
            var resultBytes = new List<byte>();
            var varTypeName = varType.FullName;

            // Byte collections are written as an int32 count followed by the raw bytes. A null
            // value gives a count of 0 and no bytes.
            if (varTypeName.Contains("Collection") && varTypeName.Contains("Byte"))
            {
                if (val is IEnumerable<byte> byteArray)
                {
                    var lengthBytes =
                        BitConverter.GetBytes(byteArray.Count());
                    resultBytes.AddRange(lengthBytes);
                    resultBytes.AddRange(byteArray);
                }
                else
                {
                    resultBytes.AddRange(BitConverter.GetBytes(0));
                }
            }
            else if (varType.IsEnum)
            {
                resultBytes.AddRange(BitConverter.GetBytes((int)val));
            }
            else
            {
                switch (varType.Name)
                {
                    case "String":
                        if (val != null)
                        {
                            // The prefix is the character count, while the text is written as
                            // UTF-8 bytes. They agree only for ASCII text, and ReadString reads
                            // the same count back as characters.
                            var lengthBytes = BitConverter.GetBytes(((string)val).Length);

                            var stringBytes = Encoding.UTF8.GetBytes((string)val);
                            resultBytes.AddRange(lengthBytes);
                            resultBytes.AddRange(stringBytes);
                        }
                        else
                        {
                            resultBytes.AddRange(BitConverter.GetBytes(0));
                        }

                        break;
                    case "UInt32":
                        {
                            resultBytes.AddRange(BitConverter.GetBytes((UInt32)val));
                            break;
                        }

                    case "Int32":
                        {
                            resultBytes.AddRange(BitConverter.GetBytes((Int32)val));
                            break;
                        }

                    case "Boolean":
                        {
                            // BitConverter writes a bool as one byte, which matches
                            // BinaryReader.ReadBoolean on the reader side.
                            resultBytes.AddRange(BitConverter.GetBytes((bool)val));
                            break;
                        }
                }
            }

            return resultBytes;
        }

        /// <summary>
        /// Header layout is length, type, level in the sizes of the Header fields. The reader takes
        /// these as UInt32, UInt16, UInt16, so the field types must stay those widths.
        /// </summary>
        public static List<byte> WriteHeader(Header header)
        {
            var resultBytes = new List<byte>(0);

            var lengthBytes = BitConverter.GetBytes(header.Length);
            var typeBytes = BitConverter.GetBytes(header.Type);
            var levelBytes = BitConverter.GetBytes(header.Level);

            resultBytes.InsertRange(0, lengthBytes);
            resultBytes.InsertRange(lengthBytes.Length, typeBytes);
            resultBytes.InsertRange(lengthBytes.Length + typeBytes.Length, levelBytes);

            return resultBytes;
        }

        #endregion
    }
}
