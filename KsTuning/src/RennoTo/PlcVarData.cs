/*
 * Takes a snapshot of an IPlcVar, copying its strings and normalising InitValue to text. Null
 * becomes "", arrays become a bracketed list and other values use ToString(). It also derives the
 * IEC type and the automatic-block flag from the copied strings.
 */
using System;
using System.Linq;
using System.Text;

namespace KsTuning.RennoTo
{
    ///<summary> 1つのPLC変数情報
    ///
    /// </summary>
    public class PlcVarData : IPlcVar
    {
        public PlcVarData(IPlcVar var)
        {
            Name = string.Copy(var.Name);
            Description = string.Copy(var.Description);
            Type =string.Copy(var.Type);
            DataBlock =string.Copy(var.DataBlock);
            Attribute = var.Attribute;
            ArraySize = var.ArraySize;
            Dims = var.Dims;
            Group = string.Copy(var.Group);
            // Because of this chain, InitValue on this class is always a string after
            // construction, and it has no public setter.
            if (var.InitValue == null) { InitValue = ""; }
            else if (var.InitValue is object[])
            {
                InitValue = getArrayInitValue((object[])var.InitValue);
            }
            else
            {
                InitValue = string.Copy(var.InitValue.ToString());
            }
            
            IsDataBlock = var.IsDataBlock;
        }

        /// <summary>
        /// 変数初期値を文字列に変換
        /// </summary>
        /// <param name="initValue"></param>
        /// <returns></returns>
        private string getArrayInitValue(object[] initValue)
        {
            StringBuilder sb = new StringBuilder();
                foreach (var val in initValue)
                {
                    sb.Append($"{val.ToString()},");
                }
            // {1, 2, 3} first builds "1,2,3,", and the trailing comma is trimmed, giving
            // "[1,2,3]". An empty array gives "[]".
            return ($"[{sb.ToString().TrimEnd(',')}]");
        }

        /// <summary> 変数名
        /// 
        /// </summary>
        public string Name { get; set; }

        /// <summary> 説明
        /// 
        /// </summary>
        public string Description { get; set; }

        /// <summary> 型名
        /// 
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Returns null when Type is null or not an IEC_Type member name. Enum.TryParse also
        /// accepts numeric text, so "5" yields a value.
        /// </summary>
        public IEC_Type? GetIecType()
        {
            IEC_Type iecType;
            if (Enum.TryParse<IEC_Type>(Type,out iecType))
            {
                return iecType;
            }
            return null;
        }

        /// <summary> データブロック
        /// </summary>
        public string DataBlock { get; set; }


        public bool IsAuto
        {
            // The match is case-sensitive, so "auto" does not count as automatic.
            get { return string.IsNullOrEmpty(DataBlock) || DataBlock == "Auto"; }
        }

        /// <summary> 初期値
        /// 
        /// </summary>
        public object InitValue { get; private set; }

        /// <summary> DataBlockである</summary>
        public bool IsDataBlock { get; set; }
        public int? ArraySize { get; set; }
        public int[] Dims { get; set; }

        public string Group { get; set; }
        public PlcVarAttribute Attribute { get; set; }

    }
}
