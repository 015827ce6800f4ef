/*
 * Builds a standalone IPlcVar snapshot from another IPlcVar, with new string instances for the
 * text fields and the initial value turned into text. It also names the script functions that are
 * written into, and matched in, the generated KsMain source.
 */
using System;
using System.Text;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class PlcVarData : IPlcVar
    {
        /// <summary>
        /// InitValue always ends up as a string: null becomes "", an object[] becomes "[a,b,c]" and
        /// anything else uses ToString(). Dims is assigned by reference, so the array is shared
        /// with the source.
        /// </summary>
        public PlcVarData(IPlcVar var)
        {
            this.Name = string.Copy(var.Name);
            this.Description = string.Copy(var.Description);
            this.Type = string.Copy(var.Type);
            this.DataBlock = string.Copy(var.DataBlock);
            this.Attribute = var.Attribute;
            this.ArraySize = var.ArraySize;
            this.Dims = var.Dims;
            this.Group = string.Copy(var.Group);
            if (var.InitValue == null)
                this.InitValue = "";
            else
            {
                object[] arrayInitValue = var.InitValue as object[];
                if (arrayInitValue != null)
                    this.InitValue = getArrayInitValue(arrayInitValue);
                else
                    this.InitValue = string.Copy(var.InitValue.ToString());
            }

            this.IsDataBlock = var.IsDataBlock;
        }

        /// <summary>
        /// {1, 2, 3} gives "[1,2,3]"; an empty array gives "[]".
        /// </summary>
        private string getArrayInitValue(object[] initValue)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in initValue)
            {
                sb.Append(string.Format("{0},", item));
            }

            return "[" + sb.ToString().TrimEnd(',') + "]";
        }

        public string Name { get; set; }

        public string Description { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Returns null when Enum.TryParse cannot read Type as an IEC_Type.
        /// </summary>
        public IEC_Type? GetIecType()
        {
            IEC_Type result;
            if (Enum.TryParse<IEC_Type>(Type, out result))
                return result;
            else
                return null;
        }
        public string DataBlock { get; set; }

        
        /// <summary>
        /// True for a null, empty or "Auto" DataBlock; the comparison is case-sensitive.
        /// </summary>
        public bool IsAuto
        {

            get
            {
                return String.IsNullOrEmpty(DataBlock) || DataBlock == "Auto";
            }
        }

        public object InitValue { get; private set; }

        public bool IsDataBlock { get; set; }

        
        public int? ArraySize { get; set; }

        public int[] Dims { get; set; }

        public string Group { get; set; }

        public PlcVarAttribute Attribute { get; set; }
    }

    /// <summary>
    /// readIoModules recognises KsConfigureModule calls by the prefix of a ksReturn value, and
    /// WriteKsMain writes both KsInitialize and KsConfigureModule calls.
    /// </summary>
    public class EmbeddedFunc
    {
        public const string KsInitialize = "KsInitialize";
        public const string KsConfigureModule = "KsConfigureModule";
        public const string ksConfigureAxis = "ksConfigureAxis";
        public const string ksConfigureCam = "KsConfigureCam";
    }
}
