using RennoLix.KINGSTAR.Base.Api;
using System;

namespace RennoLix.KINGSTAR.Base.Class {
    /// <summary>Represents a user variable that can be used with Log and Trigger commands.</summary>
    public class UserVariable : IUserVariable {
        internal Api.IApi api;
        internal Api.UserVariable variable;

        /// <summary>Gets the variable identifier.</summary>
        public ulong Id {
            get {
                return variable.Id;
            }
        }
        /// <summary>Gets the variable name.</summary>
        public string Name {
            get {
                return variable.Name;
            }
        }
        /// <summary>Gets a value indicating whether the variable was removed.</summary>
        public bool Removed {
            get {
                // Looks up the variable by name on every read, so each access costs one API call;
                // any result other than errSuccess counts as removed.
                return api.GetVariable(variable.Name).ErrorId != KsError.errNoError;
            }
        }

        internal UserVariable(Api.IApi Api, Api.UserVariable Variable) {
            variable = Variable;
            api = Api;
        }

        /// <summary>Removes the user variable.</summary>
        public void Remove() {
            // A failed removal throws KsException instead of returning the error code.
            KsError error = api.RemoveVariable(variable);
            if (error != KsError.errNoError) {
                throw new KsException("RemoveVariable", error);
            }
        }
    }

    /// <summary>Represents a user variable that can be used with Log and Trigger commands.</summary>
    /// <typeparam name="T">The C# type of the user variable.</typeparam>
    public class UserVariable<T> : UserVariable, IUserVariable<T>, IUserVariable {
        /// <summary>
        /// Turns the raw bytes from ReadRawVariable into T; the caller passes it in when creating
        /// the variable.
        /// </summary>
        readonly Func<Byte[], T> readConverter;
        readonly Func<T, byte[]> writeConverter;

        internal UserVariable(Api.IApi Api, Api.UserVariable Variable, Func<Byte[], T> ReadConverter, Func<T, byte[]> WriteConverter) : base(Api, Variable) {
            readConverter = ReadConverter;
            writeConverter = WriteConverter;
        }

        /// <summary>Return the variable value.</summary>
        public T GetValue() {
            // Any error code other than errSuccess throws KsException before the converter runs.
            var result = api.ReadRawVariable(variable);
            if (result.ErrorId != KsError.errNoError) {
                throw new KsException("GetValue", result.ErrorId);
            }
            return readConverter(result.Value);
        }
        /// <summary>Sets the variable value.</summary>
        /// <param name="Value">The value to be assigned to the variable. The type and the size will be converted for you.</param>
        public void SetValue(T Value) {
            // The write converter runs first, so an exception it throws stops the call before any
            // write to the device.
            KsError result = api.WriteVariable(variable, writeConverter(Value));
            if (result != KsError.errNoError) {
                throw new KsException("SetValue", result);
            }
        }
    }
}
