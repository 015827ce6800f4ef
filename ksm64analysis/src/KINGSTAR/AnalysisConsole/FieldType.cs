using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  // Field names and values from msg - format v2 switch. Some field types are here but not used in the switch because they
  // are not really included in the CSV output but are really used to read the data values of the row.
  public enum FieldType
  {
    // DataValue is a type included almost always, as a node or sub-nodes
    // within 'Common' type node.
    [IsMetaDataField(false)]
    Common = 0,

    // Metadata
    [CppFieldName("Type", "Type0", "Type1")]
    [IsMetaDataField(true)]
    DataType,

    /// <summary>
    /// Several C++ names map to one field type, so a lookup by name must accept any listed alias,
    /// e.g. "Format0" and "Format1" both yield Format.
    /// </summary>
    [CppFieldName("Format", "Format0", "Format1")]
    [IsMetaDataField(true)]
    Format,

    /// <summary>
    /// Padding only aligns the following data and carries no displayed value.
    /// </summary>
    [CppFieldName("Padding")]
    [IsMetaDataField(true)]
    Padding,

    /// <summary>
    /// DataLength gives the byte count of the following Data node, which is needed when the length
    /// is not fixed by the data type.
    /// </summary>
    [CppFieldName("DataLength")]
    [IsMetaDataField(true)]
    DataLength,

    // Data
    [CppFieldName("Data")]
    [IsMetaDataField(false)]
    Data,

    // Metadata
    [CppFieldName("NameLength")]
    [IsMetaDataField(true)]
    NameLength,

    // Parameter name
    // Only included for slave SDO msgs along with module id, 
    // so probably NOT used for CAT.
    [CppFieldName("Name")]
    [IsMetaDataField(false)]
    Name,

    // Metadata
    [CppFieldName("DetailsLength")]
    [IsMetaDataField(true)]
    DetailsLength,

    // Details parsed from function code and error type
    [CppFieldName("Details")]
    [IsMetaDataField(false)]
    Details,

    // Slave error node
    [CppFieldName("Error")]
    [IsMetaDataField(false)]
    Error,

    // Root node for actual error values
    [CppFieldName("Error")]
    [IsMetaDataField(false)]
    AoeError,
    /// <summary>
    /// All slave error kinds share the C++ name "Error", so the name alone cannot tell them apart;
    /// the data type has to select the enum member.
    /// </summary>
    [CppFieldName("Error")]
    [IsMetaDataField(false)]
    CoeError,
    [CppFieldName("Error")]
    [IsMetaDataField(false)]
    FoeError,
    [CppFieldName("Error")]
    [IsMetaDataField(false)]
    SoeError,
    [CppFieldName("Error")]
    [IsMetaDataField(false)]
    EscError,
  }
}
