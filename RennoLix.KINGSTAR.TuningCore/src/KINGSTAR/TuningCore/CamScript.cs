/*
 * Reads cam table settings from the "KsCamTables" source text into the cam repository and HMI
 * tree, and writes the repository back as that source. Each table i is stored as assignments to
 * fields of a global variable CamConfig{i}, followed by a ksReturn line calling KsConfigureCam
 * with the table index and the address of that variable. Reading gathers the fields by sequence
 * number into private CamInfo records, then sets each record's Index from the matching
 * KsConfigureCam call. Writing creates any missing CamConfig globals, rebuilds the source text,
 * and refreshes the global variables.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class CamScript : ICamScript
    {
        private readonly AlFramework _alframework;
        private readonly ICamObjectRepository _camRepository;
        private readonly ICamObjectAdder _camAdder;
        private Dictionary<int, CamInfo> _camTables;

        public CamScript(AlFramework alframework, ICamObjectRepository camRepository, ICamObjectAdder camAdder)
        {
            _alframework = alframework;
            _camRepository = camRepository;
            _camAdder = camAdder;
        }

        public void ReadKsCamTables()
        {
            // The repository is cleared even when the source is empty, so an empty source leaves
            // no cam objects.
            _camRepository.Clear();


            var source = _alframework.GetObjectSource("KsCamTables");
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            // Keyed by the number after "CamConfig" in the variable name.
            _camTables = new Dictionary<int, CamInfo>();
            foreach (var line in source.Split(new[] { "\n" }, StringSplitOptions.None))
            {
                string varName, varValue;
                if (StHelper.GetVariableNameAndValueFromLine(line, out varName, out varValue) == false)
                    continue;


                // Any parsed line not starting with "ksReturn" is taken as a CamConfig field
                // assignment.
                if (varName.StartsWith("ksReturn") == false)
                {
                    readCamTables(varName, varValue);
                    continue;
                }


                // Other ksReturn assignments are ignored.
                if (varName == "ksReturn" == false || varValue.StartsWith("KsConfigureCam") == false)
                {
                    continue;
                }

                var parameters = StHelper.GetParameters("KsConfigureCam", varValue);

                var index = int.Parse(parameters[0]);
                // The second parameter is like "ADR(CamConfig3)"; keeping only digits gives "3".
                // The CamConfig3 field lines must come before this line, or the dictionary lookup
                // throws.
                var sequenceNumber =  new string(parameters[1].Where(c => char.IsDigit(c)).ToArray());

                _camTables[int.Parse(sequenceNumber)].Index = index;
            }

            // Entries are added in the dictionary's enumeration order.
            foreach (var camInfo in _camTables.Values)
            {
                _camAdder.Add(new CamTableData { Name = camInfo.Name, 
                    Index = camInfo.Index, InterpolationType = camInfo.InterpolationType,
                    MasterAbsolute = camInfo.MasterAbsolute, 
                    SlaveAbsolute = camInfo.SlaveAbsolute,
                    Periodic = camInfo.Periodic });
                _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_CamTable, ElementPath.CamTables, camInfo.Name, "", 0);
            }

        }


        private class CamInfo
        {
            public int Index { get; set; }
            public string Name { get; set; }
            public McCamInterpolationType InterpolationType { get; set; }
            public bool MasterAbsolute { get; set; }
            public bool SlaveAbsolute { get; set; }
            public bool Periodic { get; set; }
        }


        private void readCamTables(string varName, string varValue)
        {
            // For "CamConfig2.Periodic" this gives property "Periodic"; the prefix "CamConfig2"
            // becomes 2 once "CamConfig" and any "//" are removed. A name without a dot, or with a
            // non-numeric prefix, makes int.Parse or Substring throw.
            var propertyName = varName.Substring(varName.IndexOf('.') + 1);
            var sequenceNumber = int.Parse(varName.Substring(0, varName.IndexOf('.')).Replace("CamConfig", "").Replace("//", ""));
            // Fields of one table arrive on separate lines, so the record is created by the first
            // one seen.
            if (_camTables.ContainsKey(sequenceNumber) == false)
            {
                _camTables.Add(sequenceNumber, new CamInfo());
            }

            // Property names not listed here are ignored.
            switch (propertyName)
            {
                case "Name":
                    _camTables[sequenceNumber].Name = varValue;
                    return;

                case "InterpolationType":
                    _camTables[sequenceNumber].InterpolationType = (McCamInterpolationType)Convert.ToInt32(varValue);
                    return;

                case "MasterAbsolute":
                    _camTables[sequenceNumber].MasterAbsolute = Convert.ToBoolean(varValue);
                    return;

                case "SlaveAbsolute":
                    _camTables[sequenceNumber].SlaveAbsolute = Convert.ToBoolean(varValue);
                    return;

                case "Periodic":
                    _camTables[sequenceNumber].Periodic = Convert.ToBoolean(varValue);
                    return;
            }
        }


        public void WriteKsCamTables()
        {
            var sb = new StringBuilder();
            // Header line marking the text as generated.
            sb.Append("//" + LAN.AUTO_GEN_CODE_DO_NOT_MODIFY + "\n");
            for (var i = 0; i <  _camRepository.CamObjects.Count; i++)
            {
                addCamConfigGlobalVariable(string.Format("{0}{1}", "CamConfig", i));
                writeCamTable(sb, _camRepository.CamObjects[i].CamProfile, i);
            }
            // Only the one variable numbered by the new count is removed; for 3 tables that is
            // CamConfig3.
            removeCamConfigGlobalVariable(string.Format("{0}{1}", "CamConfig", _camRepository.CamObjects.Count));

            _alframework.SetObjectSource("KsCamTables", sb.ToString());
            _alframework.RefreshGlobalVariables();
        }

        private void writeCamTable(StringBuilder sb, ICamProfile camProfile, int sequenceNumber)
        {
            // The Name assignment is written with a leading "//" comment marker; the reader strips
            // "//" from the name to recover the sequence number.
            sb.Append("//" + getAssignmentCode(sequenceNumber, "Name", camProfile.Name));
            sb.Append(getAssignmentCode(sequenceNumber, "InterpolationType", (int)camProfile.InterpolationType));
            sb.Append(getAssignmentCode(sequenceNumber, "MasterAbsolute", camProfile.CamTablePositionMode.IsMasterAbsolute));
            sb.Append((getAssignmentCode(sequenceNumber, "SlaveAbsolute", camProfile.CamTablePositionMode.IsSlaveAbsolute)));
            sb.Append(getAssignmentCode(sequenceNumber, "Periodic", camProfile.IsPeriodic));

            sb.Append("//params: index, camConfigVarAddr\n");
            // For Index 5 and sequence 0 the call text is "KsConfigureCam(5,ADR(CamConfig0))",
            // which the reader parses back into index 5 for table 0.
            sb.Append(StHelper.GetAssignmentCode("ksReturn", string.Format("{0}({1},ADR({2}{3}))", "KsConfigureCam", camProfile.Index, "CamConfig", sequenceNumber)));
        }

        private string getAssignmentCode(int sequenceNumber, string propertyName, object propertyValue)
        {
            // For sequence 0 and "Periodic" the line is "CamConfig0.Periodic:=" then the value
            // string, then ";" and a newline.
            return string.Format("{0}{1}.{2}:={3};{4}", "CamConfig", sequenceNumber, propertyName, StHelper.GetValueString(propertyValue), "\n");
        }

        private void addCamConfigGlobalVariable(string name)
        {
            if (_alframework.GetGlobalVariable(name) == null)
            {
                // Created only when missing, so existing variables are reused.
                _alframework.AddGlobalVariable(name, "KS_CAM_CONF", "", "KINGSTAR_Internal",
                    new PlcArrayInfo(), "", PlcVarAttribute.None, LAN.AUTO_GEN_VAR_DO_NOT_MODIFY);
            }
        }

        private void removeCamConfigGlobalVariable(string name)
        {
            if (_alframework.GetGlobalVariable(name) != null)
            {
                _alframework.DeleteGlobalObject(name);
            }
        }
    }
}
