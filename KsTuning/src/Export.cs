/*
 * Generates a C++ header that starts and configures a KINGSTAR motion subsystem from a
 * SubsystemData model, and returns a sample main program that uses it. ExportAll asks for a file
 * name and then writes the sections in a fixed order. These are the name defines, the packed
 * variable defines with their access macros, a StartKingstar function, and a ConfigureKingstar
 * function whose body is built from the SDO, feedback, safety, PID, motion and cam helpers. The
 * helpers share no state; only the subsystem and the alias flag pass between them. With aliases
 * on, every helper that names a device or a generated variable must pick the alias instead of the
 * index in the same way.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace KsTuning
{
    /// <summary>
    /// All methods are static and build text only from their arguments. The class has no fields, so
    /// the helpers do not depend on call order, although ExportAll writes their output in a fixed
    /// one.
    /// </summary>
    public static class Export
    {
        /// <summary>
        /// Returns the main program text once the header has been written. It returns an empty
        /// string when the dialog is cancelled or closed, so callers can tell the two cases apart
        /// by checking for an empty result. None of the header text is returned.
        /// </summary>
        public static string ExportAll(SubsystemData subsystem, bool useAliases)
        {
            // The dialog proposes the name kingstar with the hpp extension added. The user may
            // pick another name, but the returned main program still includes "kingstar.hpp".
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
            {
                AddExtension = true,
                FileName = "kingstar",
                DefaultExt = "hpp",
                Filter = "Cpp Files (*.hpp)|*.hpp|All files (*.*)|*.*"
            };

            // ShowDialog returns a nullable bool, and only true counts as confirmation, so both
            // false and null skip the write.
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // The second argument false overwrites an existing file instead of appending to
                // it. The using block disposes the writer even when a section throws, for example
                // on an SDO initial value that does not parse; sections already written stay in
                // the file.
                using (StreamWriter outputFile = new StreamWriter(dlg.FileName, false))
                {
                    outputFile.Write("#pragma once\r\n\r\n\r\n");
                    outputFile.Write("#include \"ksmotion.h\"\r\n");
                    outputFile.Write(ExportNames(subsystem, useAliases));
                    outputFile.Write("\r\n");
                    outputFile.Write(ExportVariables(subsystem, useAliases));
                    outputFile.Write("\r\n\r\n");
                    // ExportStartup closes its function with a brace. ExportConfiguration below
                    // does not close its own.
                    outputFile.Write(ExportStartup(subsystem));
                    outputFile.Write("\r\n");
                    // ConfigureKingstar is left open here. The cam table text that follows is
                    // emitted inside its body, and only the two writes after ExportCam return TRUE
                    // and close it. Moving ExportCam or those two writes breaks the generated
                    // function.
                    outputFile.Write(ExportConfiguration(subsystem, useAliases));
                    outputFile.Write("\r\n");
                    outputFile.Write(ExportCam(subsystem));
					// The generated ConfigureKingstar has no other return statement, so it returns
					// TRUE whenever its body runs to the end.
					outputFile.Write("\treturn TRUE;\r\n");
					outputFile.Write("}\r\n");
                }
                // The main program is returned rather than written, so the caller decides where it
                // goes.
                return ExportMain();
            }
            return "";
        }

        /// <summary>
        /// Startup and configuration each tear the system down when they fail: a stop with a 1000
        /// timeout, then Destroy. The generated code then returns a nonzero code, so the user
        /// section does not run.
        /// </summary>
        private static string ExportMain()
        {
            // The main program checks StartKingstar first and ConfigureKingstar second, the same
            // order in which the header defines them. The user section sits after both checks and
            // before the final stop.
            return
                "#include \"kingstar.hpp\"\r\n" +
                "int _tmain(int argc, _TCHAR* argv[]) {\r\n" +
                "\tif (!StartKingstar()) {\r\n" +
                "\t\tRtPrintf(\"Startup Failed\\n\");\r\n" +
                "\t\tWaitForCommand(1000, FALSE, Stop());\r\n" +
                "\t\tDestroy();\r\n" +
                "\t\treturn 1;\r\n" +
                "\t}\r\n" +
                "\tif (!ConfigureKingstar()) {\r\n" +
                "\t\tRtPrintf(\"Configuration Failed\\n\");\r\n" +
                "\t\tWaitForCommand(1000, FALSE, Stop());\r\n" +
                "\t\tDestroy();\r\n" +
                "\t\treturn 1;\r\n" +
                "\t}\r\n" +
                "\t//\r\n" +
                "\t// TO DO:  your program code here\r\n" +
                "\t//\r\n" +
                "\tWaitForCommand(1000, FALSE, Stop());\r\n" +
                "\tDestroy();\r\n" +
                "\treturn 0;\r\n" +
                "}\r\n";
        }

        /// <summary>
        /// Emits one define for each exported axis, then one for each exported module, mapping the
        /// custom name to the alias or to the index. With aliases on, the number is the same alias
        /// that ConfigureKingstar later writes for that device. Devices follow collection order,
        /// and a device whose IsIncludedForExport is false gets no define.
        /// </summary>
        private static string ExportNames(SubsystemData subsystem, bool useAliases)
        {
            string Names = "";

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    if (useAliases)
                    {
                        // Example: an axis named Spindle with alias 3 and index 1 gives "#define
                        // Spindle 3" with aliases on and "#define Spindle 1" with them off.
                        Names += "#define " + axis.CustomName + " " + axis.Alias.ToString() + "\r\n";
                    }
                    else
                    {
                        Names += "#define " + axis.CustomName + " " + axis.Index.ToString() + "\r\n";
                    }
                }
            }

            // Modules come from GalvoDor and follow all axes under the same alias-or-index rule,
            // so a module and an axis may map to the same number.
            foreach (ModuleData io in subsystem.GalvoDor)
            {
                if (io.IsIncludedForExport)
                {
                    if (useAliases)
                    {
                        Names += "#define " + io.CustomName + " " + io.Alias.ToString() + "\r\n";
                    }
                    else
                    {
                        Names += "#define " + io.CustomName + " " + io.Index.ToString() + "\r\n";
                    }
                }
            }

            return Names;
        }

        /// <summary>
        /// Emits a define for each process variable, packing the device number and the variable's
        /// offset into one 32-bit hex constant. It then appends macros that split the constant
        /// apart again and call the read, write and force functions. The device number is the alias
        /// with aliases on and the index otherwise, matching the names and the configuration.
        /// Sections come in a fixed order: axis inputs, axis outputs, module inputs and module
        /// outputs.
        /// </summary>
        private static string ExportVariables(SubsystemData subsystem, bool useAliases)
        {
            string Variables = "";

            Variables += "// Axis Inputs\r\n";
            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    foreach (InputOutputVarData variable in axis.InputVariables)
                    {
                        if (useAliases)
                        {
                            // {1:X4}{2:X4} puts the device number in the upper four hex digits and
                            // the offset in the lower four. Example: alias 2 and offset 0x10 give
                            // 0x00020010, and the macros recover 2 with var >> 16 and 0x10 with
                            // var & 0xFFFF. The split holds only while both values fit in 16 bits,
                            // since X4 pads to four digits but writes more digits when needed.
                            Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, axis.Alias, variable.Offset);
                        }
                        else
                        {
                            Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, axis.Index, variable.Offset);
                        }
                    }
                }
            }

            // Output variables use the same packing as the inputs above; only the list read from
            // the axis differs.
            Variables += "// Axis Outputs\r\n";
            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    foreach (InputOutputVarData variable in axis.OutputVariables)
                    {
                        if (useAliases)
                        {
                            Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, axis.Alias, variable.Offset);
                        }
                        else
                        {
                            Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, axis.Index, variable.Offset);
                        }
                    }
                }
            }

            Variables += "// Module Inputs\r\n";
            // With aliases off, variables are emitted for every module, while ExportNames lists
            // only the flagged ones. With aliases on, only flagged modules are emitted.
            foreach (ModuleData io in subsystem.GalvoDor)
            {
                if (useAliases && !io.IsIncludedForExport) continue;
                foreach (InputOutputVarData variable in io.InputVariables)
                {
                    if (useAliases)
                    {
                        Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, io.Alias, variable.Offset);
                    }
                    else
                    {
                        Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, io.Index, variable.Offset);
                    }
                }
            }

            Variables += "// Module Outputs\r\n";
            foreach (ModuleData io in subsystem.GalvoDor)
            {
                if (useAliases && !io.IsIncludedForExport) continue;
                foreach (InputOutputVarData variable in io.OutputVariables)
                {
                    if (useAliases)
                    {
                        Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, io.Alias, variable.Offset);
                    }
                    else
                    {
                        Variables += string.Format("#define {0} 0x{1:X4}{2:X4}\r\n", variable.Name, io.Index, variable.Offset);
                    }
                }
            }

            // The blank line separates the variable defines from the access macros. The macros are
            // fixed text and are emitted even when no variable was defined. Each one ends with a
            // semicolon, so a use such as READ_INPUT_BIT(x, v) already forms a complete statement.
            Variables += "\r\n";
            // Each macro passes var >> 16 as the device number and var & 0xFFFF as the offset.
            // Reads take the address of val and writes pass val itself. Input writes go through
            // the Force functions and output writes through the Write functions.
            Variables += "#define READ_INPUT_BIT(var, val) ReadInputBit(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define READ_INPUT_BYTE(var, val) ReadInputByte(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define READ_INPUT_WORD(var, val) ReadInputWord(var >> 16, var & 0xFFFF, &val);\r\n";
            // There is no three-byte call, so the 3BYTE read macros read a word at the offset and
            // then one byte at offset + 2. That byte goes into the third byte of val through a
            // BYTE pointer. This relies on val being stored least significant byte first, so that
            // byte 2 holds bits 16 to 23.
            Variables += "#define READ_INPUT_3BYTE(var, val) ReadInputWord(var >> 16, var & 0xFFFF, &val); ReadInputByte(var >> 16, (var & 0xFFFF) + 2, (BYTE*)&val + 2);\r\n";
            Variables += "#define READ_INPUT_DWORD(var, val) ReadInputDWord(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define READ_OUTPUT_BIT(var, val) ReadOutputBit(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define READ_OUTPUT_BYTE(var, val) ReadOutputByte(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define READ_OUTPUT_WORD(var, val) ReadOutputWord(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define READ_OUTPUT_3BYTE(var, val) ReadOutputWord(var >> 16, var & 0xFFFF, &val); ReadOutputByte(var >> 16, (var & 0xFFFF) + 2, (BYTE*)&val + 2);\r\n";
            Variables += "#define READ_OUTPUT_DWORD(var, val) ReadOutputDWord(var >> 16, var & 0xFFFF, &val);\r\n";
            Variables += "#define WRITE_INPUT_BIT(var, val) ForceInputBit(var >> 16, var & 0xFFFF, val);\r\n";
            Variables += "#define WRITE_INPUT_BYTE(var, val) ForceInputByte(var >> 16, var & 0xFFFF, val);\r\n";
            Variables += "#define WRITE_INPUT_WORD(var, val) ForceInputWord(var >> 16, var & 0xFFFF, val);\r\n";
            // The three-byte write splits val instead: the low 16 bits go to the offset and bits
            // 16 to 23 go to offset + 2. Example: val 0x123456 writes the word 0x3456 and then the
            // byte 0x12.
            Variables += "#define WRITE_INPUT_3BYTE(var, val) ForceInputWord(var >> 16, var & 0xFFFF, val & 0xFFFF); ForceInputByte(var >> 16, (var & 0xFFFF) + 2, (val >> 16) & 0xFF);\r\n";
            Variables += "#define WRITE_INPUT_DWORD(var, val) ForceInputDWord(var >> 16, var & 0xFFFF, val);\r\n";
            Variables += "#define WRITE_OUTPUT_BIT(var, val) WriteOutputBit(var >> 16, var & 0xFFFF, val);\r\n";
            Variables += "#define WRITE_OUTPUT_BYTE(var, val) WriteOutputByte(var >> 16, var & 0xFFFF, val);\r\n";
            Variables += "#define WRITE_OUTPUT_WORD(var, val) WriteOutputWord(var >> 16, var & 0xFFFF, val);\r\n";
            Variables += "#define WRITE_OUTPUT_3BYTE(var, val)  WriteOutputWord(var >> 16, var & 0xFFFF, val & 0xFFFF);  WriteOutputByte(var >> 16, (var & 0xFFFF) + 2, (val >> 16) & 0xFF);\r\n";
            Variables += "#define WRITE_OUTPUT_DWORD(var, val) WriteOutputDWord(var >> 16, var & 0xFFFF, val);\r\n";
            // For axis macros, the low byte of var is a bit number within one 32-bit word that
            // holds all of the axis's inputs or outputs, not a byte offset. Example: var
            // 0x00010005 reads the inputs of axis 1 and yields bit 5, shifted down to 0 or 1.
            Variables += "#define READ_AXIS_INPUT(var, val) DWORD dVal = 0; ReadAxisInputs(var >> 16, &dVal); val = ((dVal >> (var & 0xFF)) & 0x1);\r\n";
            Variables += "#define READ_AXIS_OUTPUT(var, val) DWORD dVal = 0; ReadAxisOutputs(var >> 16, &dVal); val = ((dVal >> (var & 0xFF)) & 0x1);\r\n";
            // Writing one bit is a read, modify and write. The mask 0xFFFFFFFF minus (1 << n)
            // clears bit n, and 1 << n is added back when val is nonzero. Example: n = 3 gives the
            // mask 0xFFFFFFF7, so 0x0F becomes 0x07, and 0x0F again when val is set. Every other
            // bit keeps the value just read.
            Variables += "#define WRITE_AXIS_INPUT(var, val) DWORD dVal = 0; ReadAxisInputs(var >> 16, &dVal); dVal = (0xFFFFFFFF - (0x1 << (var & 0xFF))) & dVal; if(val) { dVal += 0x1 << (var & 0xFF); } ForceAxisInputs(var >> 16, dVal);\r\n";
            Variables += "#define WRITE_AXIS_OUTPUT(var, val) DWORD dVal = 0; ReadAxisOutputs(var >> 16, &dVal); dVal = (0xFFFFFFFF - (0x1 << (var & 0xFF))) & dVal; if(val) { dVal += 0x1 << (var & 0xFF); } WriteAxisOutputs(var >> 16, dVal);\r\n";
                       

            return Variables;
        }

        /// <summary>
        /// Builds the StartKingstar function in this order: Create, every subsystem option, the
        /// optional device counts, the simulation blocks, and last a Start that is waited on. All
        /// options are set before Start, so a new option must be inserted above the WaitForCommand
        /// text.
        /// </summary>
        private static string ExportStartup(SubsystemData subsystem)
        {
            string Startup = "BOOL StartKingstar() {\r\n";

            Startup += "\tCreate(0, 0);\r\n";

            // Cycle is written with ToString as it stands, while the flags below go through the
            // upper-case conversion.
            Startup += "\tSetCycleTime(" + subsystem.Cycle.ToString() + ");\r\n";
            // A bool prints as True or False, and ToUpper turns that into the TRUE or FALSE
            // constant of the generated code. Every flag in this function follows the same
            // pattern.
            Startup += "\tEnableServerLog(" + subsystem.ServerLog.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableAutoRestart(" + subsystem.AutoRestart.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableAutoRepair(" + subsystem.AutoRepair.ToString().ToUpper() + ");\r\n";
            // ConfigureDc takes three subsystem flags and a literal 0 as its last argument.
            Startup += "\tConfigureDc(" + subsystem.Dc.ToString().ToUpper() + ", " + subsystem.DcCheck.ToString().ToUpper() + ", " + subsystem.DcMasterShift.ToString().ToUpper() + ", 0);\r\n";
            Startup += "\tEnableRedundancy(" + subsystem.Redundancy.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableHotConnect(" + subsystem.HotConnect.ToString().ToUpper() + ");\r\n";
            // Access is written with ToString and no upper-casing, so its text must already be
            // valid in the generated code.
            Startup += "\tSetAxisAccessMode(" + subsystem.Access.ToString() + ");\r\n";
            Startup += "\tEnableAxisInput(" + subsystem.AxisInput.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableAxisOutput(" + subsystem.AxisOutput.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableSecondEncoder(" + subsystem.SecondEncoder.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableActualVelocity(" + subsystem.ActualVelocity.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableActualTorque(" + subsystem.ActualTorque.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableActualCurrent(" + subsystem.ActualCurrent.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableTorqueOffset(" + subsystem.TorqueOffset.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableTouchProbe(" + subsystem.TouchProbe.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableSynchronizedControlMode(" + subsystem.SynchronizedControlMode.ToString().ToUpper() + ");\r\n";
            Startup += "\tEnableFollowingError(" + subsystem.FollowingError.ToString().ToUpper() + ");\r\n";
            // A count of zero leaves the call out, and ConfigureSimulationDevices emits no blocks
            // for it either, so zero means no requested count.
            if (subsystem.RequestedAxisCount != 0)
            {
                Startup += string.Format("\tSetConfiguredAxesCount({0});\r\n", subsystem.RequestedAxisCount);
            }
            if (subsystem.RequestedIoCount != 0)
            {
                Startup += string.Format("\tSetConfiguredIoCount({0});\r\n", subsystem.RequestedIoCount);
            }
            // Simulation blocks go after the counts and before Start. Strings are immutable, so
            // the helper returns the extended text and the result must be assigned back here.
            Startup = ConfigureSimulationDevices(subsystem, Startup);
            // Unlike the stop calls, this wait passes TRUE as its second argument, and its timeout
            // comes from ConnectionTimeoutSecond. StartKingstar returns the Done field of the
            // resulting status, which the check in ExportMain reads.
            Startup += string.Format("\tKsCommandStatus Command = WaitForCommand({0}, TRUE, Start());\r\n", subsystem.ConnectionTimeoutSecond);
            Startup += "\treturn Command.Done;\r\n";
            Startup += "}\r\n";

            return Startup;
        }

        /// <summary>
        /// For each slot from 0 up to the requested count, emits a braced block that fills a
        /// SlaveStatus and configures a simulated device. A slot with a matching axis or module
        /// takes its vendor, product and revision; other slots get zeros. The braces give each
        /// block its own scope. Unlike the other helpers, this one ignores IsIncludedForExport, and
        /// it names variables by the slot number even when aliases are on.
        /// </summary>
        private static string ConfigureSimulationDevices(SubsystemData subsystem, string Startup)
        {
            if (subsystem.RequestedAxisCount > 0)
            {
                // The comment and the blocks land inside StartKingstar, after
                // SetConfiguredAxesCount and before Start.
                Startup += "\r\n\t// Configure simulated axes\r\n";

                for (int i = 0; i < subsystem.RequestedAxisCount; i++)
                {
                    // SingleOrDefault returns null when no axis has this index and throws when two
                    // axes share it, which aborts the export. Example: with RequestedAxisCount 3
                    // and axes at indexes 0 and 2, slots 0 and 2 copy their axis and slot 1 gets
                    // the zero block.
                    AxisData axis = subsystem.Axes.SingleOrDefault(a => a.Index == i);
                    if (axis != null)
                    {
                        Startup += "\t{\r\n";
                        Startup += string.Format("\t\tSlaveStatus axisDefinition{0};\r\n", i);
                        Startup += string.Format("\t\tstrcpy(axisDefinition{0}.Name, \"Simulated axis {1}\");\r\n", i, i);
                        Startup += string.Format("\t\taxisDefinition{0}.VendorId = {1};\r\n", i, axis.VendorId);
                        Startup += string.Format("\t\taxisDefinition{0}.ProductCode = {1};\r\n", i, axis.ProductCode);
                        Startup += string.Format("\t\taxisDefinition{0}.RevisionNumber = {1};\r\n", i, axis.RevisionNumber);
                        Startup += string.Format("\t\taxisDefinition{0}.SerialNumber = 0;\r\n", i);
                        // Axis blocks declare 32 for both lengths, whether or not an axis was
                        // found.
                        Startup += string.Format("\t\taxisDefinition{0}.InputLength = 32;\r\n", i);
                        Startup += string.Format("\t\taxisDefinition{0}.OutputLength = 32;\r\n", i);
                        // The axis resolution is written as its integer value, while a slot with
                        // no axis passes the fixed 131072.
                        Startup += string.Format("\t\tConfigureAxis({0}, axisDefinition{1}, {2});\r\n", i, i, (int)axis.Resolution);
                        Startup += "\t}\r\n";
                    }
                    else
                    {
                        // The fallback block keeps the same layout, so every slot up to the count
                        // is configured whether or not the model has a device there.
                        Startup += "\t{\r\n";
                        Startup += string.Format("\t\tSlaveStatus axisDefinition{0};\r\n", i);
                        Startup += string.Format("\t\tstrcpy(axisDefinition{0}.Name, \"Simulated axis {1}\");\r\n", i, i);
                        Startup += string.Format("\t\taxisDefinition{0}.VendorId = 0;\r\n", i);
                        Startup += string.Format("\t\taxisDefinition{0}.ProductCode = 0;\r\n", i);
                        Startup += string.Format("\t\taxisDefinition{0}.RevisionNumber = 0;\r\n", i);
                        Startup += string.Format("\t\taxisDefinition{0}.SerialNumber = 0;\r\n", i);
                        Startup += string.Format("\t\taxisDefinition{0}.InputLength = 32;\r\n", i);
                        Startup += string.Format("\t\taxisDefinition{0}.OutputLength = 32;\r\n", i);
                        Startup += string.Format("\t\tConfigureAxis({0}, axisDefinition{1}, 131072);\r\n", i, i);
                        Startup += "\t}\r\n";
                    }
                }
            }

            if (subsystem.RequestedIoCount > 0)
            {
                // I/O slots are numbered from 0 and emitted after all axis slots.
                Startup += "\r\n\t// Configure simulated GalvoDor\r\n";

                for (int i = 0; i < subsystem.RequestedIoCount; i++)
                {
                    // The I/O lookup matches on Index in the same way, so a duplicate module index
                    // also throws.
                    IoModuleData io = subsystem.GalvoDor.SingleOrDefault(a => a.Index == i);
                    if (io != null)
                    {
                        Startup += "\t{\r\n";
                        Startup += string.Format("\t\tSlaveStatus simulatedIo{0};\r\n", i);
                        Startup += string.Format("\t\tstrcpy(simulatedIo{0}.Name, \"Simulated IO {1}\");\r\n", i, i);
                        Startup += string.Format("\t\tsimulatedIo{0}.VendorId = {1};\r\n", i, io.VendorId);
                        Startup += string.Format("\t\tsimulatedIo{0}.ProductCode = {1};\r\n", i, io.ProductCode);
                        Startup += string.Format("\t\tsimulatedIo{0}.RevisionNumber = {1};\r\n", i, io.RevisionNumber);
                        Startup += string.Format("\t\tsimulatedIo{0}.SerialNumber = 0;\r\n", i);
                        // A module that is found passes its own input and output lengths. A
                        // missing slot uses 64 for each instead of the 32 given to axes.
                        Startup += string.Format("\t\tsimulatedIo{0}.InputLength = {1};\r\n", i, io.InputLength);
                        Startup += string.Format("\t\tsimulatedIo{0}.OutputLength = {1};\r\n", i, io.OutputLength);
                        Startup += string.Format("\t\tConfigureIo({0}, simulatedIo{1});\r\n", i, i);
                        Startup += "\t}\r\n";
                    }
                    else
                    {
                        Startup += "\t{\r\n";
                        Startup += string.Format("\t\tSlaveStatus simulatedIo{0};\r\n", i);
                        Startup += string.Format("\t\tstrcpy(simulatedIo{0}.Name, \"Simulated IO {1}\");\r\n", i, i);
                        Startup += string.Format("\t\tsimulatedIo{0}.VendorId = 0;\r\n", i);
                        Startup += string.Format("\t\tsimulatedIo{0}.ProductCode = 0;\r\n", i);
                        Startup += string.Format("\t\tsimulatedIo{0}.RevisionNumber = 0;\r\n", i);
                        Startup += string.Format("\t\tsimulatedIo{0}.SerialNumber = 0;\r\n", i);
                        Startup += string.Format("\t\tsimulatedIo{0}.InputLength = 64;\r\n", i);
                        Startup += string.Format("\t\tsimulatedIo{0}.OutputLength = 64;\r\n", i);
                        Startup += string.Format("\t\tConfigureIo({0}, simulatedIo{1});\r\n", i, i);
                        Startup += "\t}\r\n";
                    }
                }
            }

            return Startup;
        }

        /// <summary>
        /// Builds the start of ConfigureKingstar. It reads the status, writes aliases when they are
        /// enabled, declares the PID and motion profile structures, and then appends the SDO,
        /// feedback, safety, PID and motion calls. It returns without a closing brace, because
        /// ExportAll closes the function after the cam tables. ExportPid and ExportMotion refer to
        /// these structures by name, so the naming must stay the same in all three places.
        /// </summary>
        private static string ExportConfiguration(SubsystemData subsystem, bool useAliases)
        {
            string Configuration = "BOOL ConfigureKingstar() {\r\n";

            // The status starts out offline with zero counts, and GetStatus fills it in. The
            // generated alias loops read AxesCount and IOCount from it at run time, so they cover
            // every device that is found, not only those in the model.
            Configuration += "\tSubsystemStatus Subsystem = { ecatOffline, ecatOffline, 0, 0, 0, {ecatOffline}, {ecatOffline}, {axisOffline} };\r\n";
            Configuration += "\tGetStatus(&Subsystem, NULL);\r\n";

            if (useAliases)
            {
                // Axis counts exported slots. Each exported alias is written to the slot given by
                // the axis Index, and Exported lists those slots so the loop below skips them.
                // Alias tracks the largest alias used, starting from 0.
                int Axis = 0;
                // Alias starts at 0. When no axis is exported, the generated loop gives slot 0
                // alias 1, slot 1 alias 2, and so on.
                int Alias = 0;
                string Exported = "";
                foreach (AxisData axis in subsystem.Axes)
                {
                    if (axis.IsIncludedForExport)
                    {
                        // Each exported axis has its alias written to its index slot. Exported
                        // grows into text such as " || i == 1 || i == 3", and the generated
                        // condition puts FALSE in front of it.
                        Configuration += "\tWriteAxisAlias(" + axis.Index.ToString() + ", " + axis.Alias.ToString() + ");\r\n";
                        Exported += " || i == " + axis.Index.ToString();
                        if (axis.Alias > Alias)
                        {
                            Alias = axis.Alias;
                        }
                        Axis++;
                    }
                }
                // HighestAlias is declared in the generated code only here; the I/O section below
                // only assigns to it, so this declaration must come first.
                Configuration += "\tint HighestAlias = " + Alias.ToString() + ";\r\n";
                // Slots not exported get consecutive aliases above the highest one used, so they
                // never collide with it. For example, if aliases 5 and 9 go to slots 1 and 3,
                // slots 0 and 2 get 10 and 11.
                Configuration += "\tfor( int i = 0; i < Subsystem.AxesCount; i++) {\r\n";
                // With no exported axis the condition is just FALSE, and the loop gives every slot
                // a new alias.
                Configuration += "\t\tif (FALSE" + Exported + ") continue;\r\n";
                Configuration += "\t\tHighestAlias++;\r\n";
                Configuration += "\t\tWriteAxisAlias(i, HighestAlias);\r\n";
                Configuration += "\t}\r\n";

                int IO = 0;
                // The I/O aliases are tracked separately from the axis aliases, so the highest
                // value starts again at 0. Each exported alias goes to the module's Index slot, as
                // for axes.
                Alias = 0;
                Exported = "";
                foreach (ModuleData io in subsystem.GalvoDor)
                {
                    if (io.IsIncludedForExport)
                    {
                        // Module aliases go to each module's Index slot through WriteIOAlias, and
                        // the skip condition is rebuilt from the module indexes.
                        Configuration += "\tWriteIOAlias(" + io.Index.ToString() + ", " + io.Alias.ToString() + ");\r\n";
                        Exported += " || i == " + io.Index.ToString();
                        if (io.Alias > Alias)
                        {
                            Alias = io.Alias;
                        }
                        IO++;
                    }
                }

                Configuration += "\tHighestAlias = " + Alias.ToString() + ";\r\n";
                // The I/O loop mirrors the axis loop, using the I/O count and WriteIOAlias.
                Configuration += "\tfor( int i = 0; i < Subsystem.IOCount; i++) {\r\n";
                Configuration += "\t\tif (FALSE" + Exported + ") continue;\r\n";
                Configuration += "\t\tHighestAlias++;\r\n";
                Configuration += "\t\tWriteIOAlias(i, HighestAlias);\r\n";
                Configuration += "\t}\r\n";

                // Aliases are switched on only after all alias writes for axes and I/O have been
                // emitted.
                Configuration += "\tEnableAliases(TRUE);\r\n";
            }

            // Three passes follow, one for each kind of structure: all velocity PIDs are declared
            // first, then the torque PIDs, then the motion profiles. Only exported axes get
            // structures.
            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    // The name suffix is the alias or the index, so the names stay distinct only
                    // while each exported axis has a distinct number. The opening brace is
                    // appended after Format, because a bare brace inside the format string would
                    // have to be doubled.
                    Configuration += string.Format("\tMcPidSettings myVelPid{0} = ", useAliases ? axis.Alias : axis.Index) + "{ ";
                    // Fields are written in the order of the C++ structure's initializer.
                    // Reordering them here silently assigns gains to the wrong members. Numbers
                    // use the invariant culture's format.
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KP) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KI) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KILimitPercent) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KD) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KV) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KAA) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KAD) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.KJ) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.ReducedGainsDelay) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.RgFactor) + ", ";
                    Configuration += axis.VelocityPid.KIStoppedOnly.ToString().ToUpper() + ", ";
                    Configuration += axis.VelocityPid.KDUseSecondEncoder.ToString().ToUpper() + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.MinimumOutput) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.VelocityPid.MaximumOutput) + " };\r\n";
                }
            }

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    // Torque PID fields follow the same order and number format as the velocity
                    // PID above.
                    Configuration += string.Format("\tMcPidSettings myTorPid{0} = ", useAliases ? axis.Alias : axis.Index) + "{ ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KP) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KI) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KILimitPercent) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KD) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KV) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KAA) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KAD) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.KJ) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.ReducedGainsDelay) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.RgFactor) + ", ";
                    Configuration += axis.TorquePid.KIStoppedOnly.ToString().ToUpper() + ", ";
                    Configuration += axis.TorquePid.KDUseSecondEncoder.ToString().ToUpper() + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.MinimumOutput) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.TorquePid.MaximumOutput) + " };\r\n";
                }
            }

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    // The seven profile fields follow the structure's order: the two following
                    // error limits, velocity, acceleration, deceleration, jerk and jolt. Numbers
                    // use the invariant culture, so 0.5 is written with a point even where the
                    // current culture uses a comma.
                    Configuration += string.Format("\tMcProfileSettings myMotion{0} = ", useAliases ? axis.Alias : axis.Index) + "{ ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.MinimumFollowingError) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.MaximumFollowingError) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.MaximumVelocity) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.Acceleration) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.Deceleration) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.Jerk) + ", ";
                    Configuration += string.Format(CultureInfo.InvariantCulture, "{0}", axis.MotionProfile.Jolt) + " };\r\n";
                }
            }

            // These calls come after the declarations because ExportPid and ExportMotion use the
            // structures by name. SDO writes come first, then feedback, safety, PID and motion
            // settings.
            Configuration += ExportSdo(subsystem, useAliases);
            Configuration += ExportFeedback(subsystem, useAliases);
            Configuration += ExportSafety(subsystem, useAliases);
            Configuration += ExportPid(subsystem, useAliases);
            Configuration += ExportMotion(subsystem, useAliases);

            return Configuration;
        }

        /// <summary>
        /// Emits SDO writes for the initial commands of each exported axis, then of each exported
        /// module. Numeric values are turned into bytes, least significant first, placed in the
        /// shared SdoValue buffer and sent with the byte count of their type. Strings are passed as
        /// a literal. Each write is wrapped in WaitForCommand with 5000 and TRUE. A type that
        /// matches no case emits nothing, and a value that does not parse throws.
        /// </summary>
        private static string ExportSdo(SubsystemData subsystem, bool useAliases)
        {
            // SdoValue is declared once in ConfigureKingstar and reused. Each write overwrites
            // only its first 1, 2 or 4 bytes before sending them.
            string Sdo = "\tBYTE SdoValue[64] = { 0 };\r\n";

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    // The device number is the alias when aliases are on, matching the addressing
                    // used in the rest of the configuration.
                    int Index = axis.Index;
                    if (useAliases)
                    {
                        Index = axis.Alias;
                    }

                    foreach (SdoInitCommandData entry in axis.SdoInitCommands)
                    {
                        // b starts as one zero byte. An OCTET_STRING whose encoding matches no
                        // case keeps it and sends "\x00" with length 1.
                        byte[] b = new byte[1];
                        switch (entry.Type)
                        {
                            case ESIBase.SdoDataType.UNSIGNED8:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    // An unsigned byte is not parsed. The text is pasted after 0x
                                    // or as it stands, so it must already be a valid C literal.
                                    // Example: hex "1F" gives SdoValue[0] = 0x1F.
                                    Sdo += "\tSdoValue[0] = 0x" + entry.InitialValue + ";\r\n";
                                }
                                else
                                {
                                    Sdo += "\tSdoValue[0] = " + entry.InitialValue + ";\r\n";
                                }
                                // The last argument is the number of bytes taken from SdoValue,
                                // here 1. FALSE is the fourth argument of every SDO write in this
                                // method.
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 1));\r\n";
                                break;
                            case ESIBase.SdoDataType.INTEGER8:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    // The sbyte is widened to short and its low byte is taken,
                                    // which gives the two's complement byte. Example: decimal "-1"
                                    // gives 0xFF, and hex "80" parses as -128 and gives 0x80.
                                    Sdo += string.Format("\tSdoValue[0] = 0x{0:X2};\r\n", BitConverter.GetBytes((short)sbyte.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber))[0]);
                                }
                                else
                                {
                                    Sdo += string.Format("\tSdoValue[0] = 0x{0:X2};\r\n", BitConverter.GetBytes((short)sbyte.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer))[0]);
                                }
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 1));\r\n";
                                break;
                            case ESIBase.SdoDataType.UNSIGNED16:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    // BitConverter returns the bytes least significant first. Each
                                    // is written to its own element of SdoValue in that order. For
                                    // example, 0x1234 gives b = {0x34, 0x12}, so SdoValue[0] is
                                    // 0x34 and SdoValue[1] is 0x12.
                                    b = BitConverter.GetBytes(ushort.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(ushort.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                // Both 16-bit types send two bytes, whether signed or not.
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2};\r\n", b[0], b[1]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 2));\r\n";
                                break;
                            case ESIBase.SdoDataType.INTEGER16:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    // Hex text for signed types is read as two's complement, so
                                    // "FFFE" parses as -2 and gives SdoValue[0] = 0xFE and
                                    // SdoValue[1] = 0xFF.
                                    b = BitConverter.GetBytes(short.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(short.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2};\r\n", b[0], b[1]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 2));\r\n";
                                break;
                            case ESIBase.SdoDataType.UNSIGNED32:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    b = BitConverter.GetBytes(uint.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(uint.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                // The same applies to 4 bytes. For example, 0x12345678 gives
                                // b = {0x78, 0x56, 0x34, 0x12}, written to SdoValue[0] to [3].
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2}; SdoValue[2] = 0x{2:X2}; SdoValue[3] = 0x{3:X2};\r\n", b[0], b[1], b[2], b[3]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 4));\r\n";
                                break;
                            case ESIBase.SdoDataType.INTEGER32:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    // int.Parse with HexNumber does the same for 32 bits:
                                    // "FFFFFFFF" is -1 and gives four 0xFF bytes.
                                    b = BitConverter.GetBytes(int.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(int.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2}; SdoValue[2] = 0x{2:X2}; SdoValue[3] = 0x{3:X2};\r\n", b[0], b[1], b[2], b[3]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 4));\r\n";
                                break;
                            case ESIBase.SdoDataType.REAL32:
                                // float.Parse takes no number style and so uses the current
                                // culture. The bytes written are the IEEE single bits, least
                                // significant first. For example, 1.0 gives 0x00, 0x00, 0x80, 0x3F.
                                b = BitConverter.GetBytes(float.Parse(entry.InitialValue));
                                // The float's bytes go through the same four assignments and the
                                // same length of 4 as the 32-bit integers.
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2}; SdoValue[2] = 0x{2:X2}; SdoValue[3] = 0x{3:X2};\r\n", b[0], b[1], b[2], b[3]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 4));\r\n";
                                break;
                            // Strings bypass SdoValue. The count sent is the encoded length, with
                            // no terminator counted. Each \xNN escape is followed by another
                            // backslash or the closing quote, so C reads exactly two hex digits
                            // per byte. Example: ASCII "AB" gives "\x41\x42" with length 2.
                            case ESIBase.SdoDataType.OCTET_STRING:
                                switch (entry.Encoding)
                                {
                                    case SdoStringEncoding.ASCII:
                                        b = Encoding.ASCII.GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.ISO_8859_1:
                                        b = Encoding.GetEncoding("ISO-8859-1").GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.Unicode:
                                        // Unicode gives two bytes per character, least significant
                                        // first, and Unicode_BE gives the reverse. For example,
                                        // "A" gives \x41\x00 and \x00\x41. ASCII and ISO-8859-1
                                        // give one byte per character.
                                        b = Encoding.Unicode.GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.Unicode_BE:
                                        b = Encoding.BigEndianUnicode.GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.UTF8:
                                        b = Encoding.UTF8.GetBytes(entry.InitialValue);
                                        break;
                                }
                                // Each byte is placed in a C string literal as a hex escape, so
                                // the literal holds exactly the encoded bytes.
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteAxisSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, \"" + string.Concat(b.Select(x => string.Format("\\x{0:X2}", x))) + "\", " + b.Length.ToString() + "));\r\n";
                                break;

                        }
                    }
                }
            }

            // Modules go through the same conversions after all axes, so every axis SDO write
            // comes before every module SDO write.
            foreach (ModuleData io in subsystem.GalvoDor)
            {
                if (io.IsIncludedForExport)
                {
                    int Index = io.Index;
                    if (useAliases)
                    {
                        Index = io.Alias;
                    }

                    foreach (SdoInitCommandData entry in io.SdoInitCommands)
                    {
                        byte[] b = new byte[1];
                        switch (entry.Type)
                        {
                            case ESIBase.SdoDataType.UNSIGNED8:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    Sdo += "\tSdoValue[0] = 0x" + entry.InitialValue + ";\r\n";
                                }
                                else
                                {
                                    Sdo += "\tSdoValue[0] = " + entry.InitialValue + ";\r\n";
                                }
                                // The I/O branch uses WriteIOSdoObject and otherwise repeats the
                                // axis branch case by case, so a change to one type must be made
                                // in both switch blocks.
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 1));\r\n";
                                break;
                            case ESIBase.SdoDataType.INTEGER8:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    Sdo += string.Format("\tSdoValue[0] = 0x{0:X2};\r\n", BitConverter.GetBytes((short)sbyte.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber))[0]);
                                }
                                else
                                {
                                    Sdo += string.Format("\tSdoValue[0] = 0x{0:X2};\r\n", BitConverter.GetBytes((short)sbyte.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer))[0]);
                                }
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 1));\r\n";
                                break;
                            case ESIBase.SdoDataType.UNSIGNED16:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    b = BitConverter.GetBytes(ushort.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(ushort.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2};\r\n", b[0], b[1]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 2));\r\n";
                                break;
                            case ESIBase.SdoDataType.INTEGER16:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    b = BitConverter.GetBytes(short.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(short.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2};\r\n", b[0], b[1]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 2));\r\n";
                                break;
                            case ESIBase.SdoDataType.UNSIGNED32:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    b = BitConverter.GetBytes(uint.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(uint.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2}; SdoValue[2] = 0x{2:X2}; SdoValue[3] = 0x{3:X2};\r\n", b[0], b[1], b[2], b[3]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 4));\r\n";
                                break;
                            case ESIBase.SdoDataType.INTEGER32:
                                if (entry.Format == SdoDataFormat.HEX)
                                {
                                    b = BitConverter.GetBytes(int.Parse(entry.InitialValue, System.Globalization.NumberStyles.HexNumber));
                                }
                                else
                                {
                                    b = BitConverter.GetBytes(int.Parse(entry.InitialValue, System.Globalization.NumberStyles.Integer));
                                }
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2}; SdoValue[2] = 0x{2:X2}; SdoValue[3] = 0x{3:X2};\r\n", b[0], b[1], b[2], b[3]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 4));\r\n";
                                break;
                            case ESIBase.SdoDataType.REAL32:
                                b = BitConverter.GetBytes(float.Parse(entry.InitialValue));
                                Sdo += string.Format("\tSdoValue[0] = 0x{0:X2}; SdoValue[1] = 0x{1:X2}; SdoValue[2] = 0x{2:X2}; SdoValue[3] = 0x{3:X2};\r\n", b[0], b[1], b[2], b[3]);
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, SdoValue, 4));\r\n";
                                break;
                            case ESIBase.SdoDataType.OCTET_STRING:
                                switch (entry.Encoding)
                                {
                                    case SdoStringEncoding.ASCII:
                                        b = Encoding.ASCII.GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.ISO_8859_1:
                                        b = Encoding.GetEncoding("ISO-8859-1").GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.Unicode:
                                        b = Encoding.Unicode.GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.Unicode_BE:
                                        b = Encoding.BigEndianUnicode.GetBytes(entry.InitialValue);
                                        break;
                                    case SdoStringEncoding.UTF8:
                                        b = Encoding.UTF8.GetBytes(entry.InitialValue);
                                        break;
                                }
                                Sdo += "\tWaitForCommand(5000, TRUE, WriteIOSdoObject(" + Index.ToString() + ", " + entry.ObjectIndex.ToString() + ", " + entry.SubIndex.ToString() + ", FALSE, \"" + string.Concat(b.Select(x => string.Format("\\x{0:X2}", x))) + "\", " + b.Length.ToString() + "));\r\n";
                                break;
                        }
                    }
                }
            }

            return Sdo;
        }

        /// <summary>
        /// For each exported axis, emits the scaling for both encoders, the unit conversion switch,
        /// the position-to-velocity ratio and the feedback delay. An optional modulo setting and
        /// the torque polarity follow. Every parameter call uses mcImmediately.
        /// </summary>
        private static string ExportFeedback(SubsystemData subsystem, bool useAliases)
        {
            string Feedback = "";

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    int Index = axis.Index;
                    if (useAliases)
                    {
                        Index = axis.Alias;
                    }

                    // Numerator and denominator use the invariant culture, and the invert flag
                    // goes through the TRUE or FALSE conversion.
                    Feedback += string.Format(CultureInfo.InvariantCulture, "\tSetAxisCountsPerUnit({0}, {1}, {2}, {3});\r\n", Index, axis.Unit.Numerator, axis.Unit.Denominator, axis.Unit.Invert.ToString().ToUpper());
                    Feedback += string.Format(CultureInfo.InvariantCulture, "\tSetAxisSecondEncoderCountsPerUnit({0}, {1}, {2}, {3});\r\n", Index, axis.SecondEncoder.Numerator, axis.SecondEncoder.Denominator, axis.SecondEncoder.Invert.ToString().ToUpper());
                    Feedback += string.Format("\tEnableAxisUnitConversion({0}, {1});\r\n", Index, axis.UnitConversion.ToString().ToUpper());

                    // The ratio and the delay are set for every exported axis, with numbers in the
                    // invariant culture.
                    Feedback += string.Format(CultureInfo.InvariantCulture, "\tSetAxisParameter({0}, mcPosToVelRatio, {1}, mcImmediately);\r\n", Index, axis.PosToVelRatio);
                    Feedback += string.Format(CultureInfo.InvariantCulture, "\tSetAxisParameter({0}, mcFeedbackDelay, {1}, mcImmediately);\r\n", Index, axis.FeedbackDelay);
                    // The modulo value is set before the modulo mode is enabled. When EnableModulo
                    // is false neither call is emitted, so the generated code leaves the modulo
                    // setting untouched.
                    if (axis.EnableModulo)
                    {
                        Feedback += string.Format(CultureInfo.InvariantCulture, "\tSetAxisParameter({0}, mcModuloAxisValue, {1}, mcImmediately);\r\n", Index, axis.ModuloValue);
                        Feedback += string.Format("\tSetAxisParameter({0}, mcEnableModuloAxis, TRUE, mcImmediately);\r\n", Index);
                    }
                    // Polarity is emitted for every exported axis: negative when TorqueReverse is
                    // set and positive otherwise.
                    if (axis.TorqueReverse)
                    {
                        Feedback += string.Format("\tSetAxisTorquePolarity({0}, mcNegative);\r\n", Index);
                    }
                    else
                    {
                        Feedback += string.Format("\tSetAxisTorquePolarity({0}, mcPositive);\r\n", Index);
                    }
                }
            }

            return Feedback;
        }

        /// <summary>
        /// Emits software limits and the limit and home switch assignments for each exported axis.
        /// Each soft limit value is written before its enable flag, and a limit that is not enabled
        /// emits nothing.
        /// </summary>
        private static string ExportSafety(SubsystemData subsystem, bool useAliases)
        {
            string Safety = "";

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    int Index = axis.Index;
                    if (useAliases)
                    {
                        Index = axis.Alias;
                    }

                    if (axis.EnablePositiveSoftLimit)
                    {
                        Safety += string.Format(CultureInfo.InvariantCulture, "\tSetAxisParameter({0}, mcSoftLimitPositive, {1}, mcImmediately);\r\n", Index, axis.PositiveSoftLimit);
                        Safety += string.Format("\tSetAxisParameter({0}, mcEnableLimitPositive, TRUE, mcImmediately);\r\n", Index);
                    }
                    if (axis.EnableNegativeSoftLimit)
                    {
                        Safety += string.Format(CultureInfo.InvariantCulture, "\tSetAxisParameter({0}, mcSoftLimitNegative, {1}, mcImmediately);\r\n", Index, axis.NegativeSoftLimit);
                        Safety += string.Format("\tSetAxisParameter({0}, mcEnableLimitNegative, TRUE, mcImmediately);\r\n", Index);
                    }
                    // A hardware limit switch needs both Enabled and a module. The second argument
                    // is TRUE when that module is an EtherCAT module and FALSE otherwise. The
                    // module is named by its Index even when aliases are on, and the bit offset
                    // and invert flag follow.
                    if (axis.PositiveLimit.Enabled && axis.PositiveLimit.Module != null)
                    {
                        Safety += string.Format("\tSetAxisPositiveLimitSwitch({0}, {1}, {2}, {3}, {4}, TRUE);\r\n", Index, (axis.PositiveLimit.Module.ModuleType == RennoLix.KINGSTAR.Base.ModuleType.EtherCAT).ToString().ToUpper(), axis.PositiveLimit.Module.Index, axis.PositiveLimit.BitOffset, axis.PositiveLimit.Invert.ToString().ToUpper());
                    }
                    if (axis.NegativeLimit.Enabled && axis.NegativeLimit.Module != null)
                    {
                        Safety += string.Format("\tSetAxisNegativeLimitSwitch({0}, {1}, {2}, {3}, {4}, TRUE);\r\n", Index, (axis.NegativeLimit.Module.ModuleType == RennoLix.KINGSTAR.Base.ModuleType.EtherCAT).ToString().ToUpper(), axis.NegativeLimit.Module.Index, axis.NegativeLimit.BitOffset, axis.NegativeLimit.Invert.ToString().ToUpper());
                    }
                    // The home switch is emitted whenever a module is set, with no Enabled check.
                    // Its call has no final TRUE argument, unlike the limit switch calls.
                    if (axis.HomeSwitch.Module != null)
                    {
                        Safety += string.Format("\tSetAxisHomeSwitch({0}, {1}, {2}, {3}, {4});\r\n", Index, (axis.HomeSwitch.Module.ModuleType == RennoLix.KINGSTAR.Base.ModuleType.EtherCAT).ToString().ToUpper(), axis.HomeSwitch.Module.Index, axis.HomeSwitch.BitOffset, axis.HomeSwitch.Invert.ToString().ToUpper());
                    }

                }
            }

            return Safety;
        }

        /// <summary>
        /// Assigns the PID structures declared in ExportConfiguration to each exported axis. The
        /// same number is both the axis argument and the name suffix, so it must be chosen as it is
        /// there: the alias with aliases on, the index otherwise. Example: an axis with alias 4
        /// gives SetAxisVelocityPid(4, myVelPid4).
        /// </summary>
        private static string ExportPid(SubsystemData subsystem, bool useAliases)
        {
            string Pid = "";

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    int Index = axis.Index;
                    if (useAliases)
                    {
                        Index = axis.Alias;
                    }
                    // For each axis the velocity call comes before the torque call, and axes
                    // follow collection order.
                    Pid += string.Format("\tSetAxisVelocityPid({0}, myVelPid{1});\r\n", Index, Index);
                    Pid += string.Format("\tSetAxisTorquePid({0}, myTorPid{1});\r\n", Index, Index);
                }
            }

            return Pid;
        }

        /// <summary>
        /// Assigns each exported axis its myMotion structure with a profile type, using the same
        /// numbering rule as ExportPid.
        /// </summary>
        private static string ExportMotion(SubsystemData subsystem, bool useAliases)
        {
            string Motion = "";

            foreach (AxisData axis in subsystem.Axes)
            {
                if (axis.IsIncludedForExport)
                {
                    int Index = axis.Index;
                    if (useAliases)
                    {
                        Index = axis.Alias;
                    }

                    // UnitPerSecond maps to profileUnitPerSecond, and every other profile type
                    // maps to profileDelayInSecond.
                    if (axis.MotionProfile.ProfileType == RennoLix.KINGSTAR.Base.McProfileType.UnitPerSecond)
                    {
                        Motion += string.Format("\tSetAxisMotionProfile({0}, profileUnitPerSecond, myMotion{1});\r\n", Index, Index);
                    }
                    else
                    {
                        Motion += string.Format("\tSetAxisMotionProfile({0}, profileDelayInSecond, myMotion{1});\r\n", Index, Index);
                    }
                }
            }

            return Motion;
        }
        /// <summary>
        /// Declares each cam table with a nonzero length and loads it with SetCamTable. The output
        /// becomes part of the ConfigureKingstar body, because ExportAll writes it just before the
        /// closing text. Tables are named by their own Index, not by an axis number or alias.
        /// </summary>
        private static string ExportCam(SubsystemData subsystem)
        {
            string Cam = "";

            foreach (CamTableData table in subsystem.CamTables)
            {
                // This check makes Length - 1 a valid last index. XValues and YValues must each
                // hold at least Length entries.
                if (table.Length > 0)
                {
                    Cam += string.Format("\tMcCamTable myTable{0} = ", table.Index) + "{ ";
                    Cam += string.Format("{0}", table.Length) + ", ";
                    Cam += table.MasterAbsolute.ToString().ToUpper() + ", ";
                    Cam += table.SlaveAbsolute.ToString().ToUpper() + ", ";
                    Cam += table.Periodic.ToString().ToUpper() + ", ";
                    // InterpolationType is formatted with {0}, so its ToString text goes into the
                    // structure as it stands.
                    Cam += string.Format("{0}", table.InterpolationType) + " };\r\n";

                    Cam += string.Format("\tdouble masterPos{0}[{1}] = ", table.Index, table.Length) + "{ ";
                    // Every value except the last gets a trailing comma, and the last one closes
                    // the array.
                    for (int i = 0; i < (table.Length - 1); i++)
                    {
                        Cam += string.Format(CultureInfo.InvariantCulture, "{0}, ", table.XValues[i]);
                    }
                    // In "{0}}};" the doubled brace gives one closing brace before the semicolon.
                    // Example: table 0 with Length 3 and X values 0, 1.5 and 3 gives "double
                    // masterPos0[3] = { 0, 1.5, 3};".
                    Cam += string.Format(CultureInfo.InvariantCulture, "{0}}};\r\n", table.XValues[table.Length - 1]);

                    Cam += string.Format("\tdouble slavePos{0}[{1}] = ", table.Index, table.Length) + "{ ";
                    for (int i = 0; i < (table.Length - 1); i++)
                    {
                        Cam += string.Format(CultureInfo.InvariantCulture, "{0}, ", table.YValues[i]);
                    }
                    Cam += string.Format(CultureInfo.InvariantCulture, "{0}}};\r\n", table.YValues[table.Length - 1]);

                    // The same Index ties the table structure and both arrays to one SetCamTable
                    // call. The wait passes 1000 and FALSE, and SetCamTable receives NULL as its
                    // last argument.
                    Cam += string.Format("\tWaitForCommand(1000, FALSE, SetCamTable({0}, myTable{1}, masterPos{2}, slavePos{3}, NULL));\r\n", table.Index, table.Index, table.Index, table.Index);
                }
            }

            return Cam;
        }
    }
}
