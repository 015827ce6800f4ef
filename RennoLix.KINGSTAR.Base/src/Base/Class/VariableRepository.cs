/*
 * Every add or get call here goes through the subsystem's aPI and follows the same path: Of turns
 * the parent into the runtime's own variable, or null for the top level. Value then throws a
 * KsException named after the runtime call on any error. Wrap then picks a converter pair by the
 * reported data type. The typed Add methods cast the wrapped result, the typed Get methods test it
 * with as, and the GetAll methods filter a whole child list by type. Nothing is cached, so each
 * call asks the runtime again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// The user variables the runtime holds: added, found and listed by name, under a directory variable as parent
    /// or at the top. Each comes typed after the runtime's data type, its value read and written as raw bytes.
    /// </summary>
    internal class VariableRepository : IVariableRepository
    {
        /// <summary>
        /// The subsystem whose aPI serves every call; the constructor stores it without checking
        /// it.
        /// </summary>
        private readonly BaseSubsystem _subsystem;

        internal VariableRepository(BaseSubsystem subsystem)
        {
            _subsystem = subsystem;
        }

        /// <summary>
        /// Returns null both for a null parent and for a parent that is some other IUserVariable
        /// implementation, so the second case is sent to the runtime exactly like "no parent", that
        /// is, the top level.
        /// </summary>
        private static Api.UserVariable Of(IUserVariable parent) => (parent as UserVariable)?.variable;

        /// <summary>
        /// Any ErrorId other than errNoError throws, with the command string as the message source,
        /// e.g. "GetVariable"; on success the runtime's value is returned unchanged.
        /// </summary>
        private static T Value<T>(string command, KsReturn<T> result)
        {
            if (result.ErrorId != KsError.errNoError)
                throw new KsException(command, result.ErrorId);
            return result.Value;
        }

        /// <summary>
        /// T is inferred from the read function, so the logByte case (b =&gt; b[0]) builds a
        /// UserVariable&lt;byte&gt; and logDouble a UserVariable&lt;double&gt;; the typed casts and
        /// as tests below depend on this inference.
        /// </summary>
        private UserVariable Typed<T>(Api.UserVariable variable, Func<byte[], T> read, Func<T, byte[]> write)
        {
            return new UserVariable<T>(_subsystem.aPI, variable, read, write);
        }

        /// <summary>
        /// The case chosen sets the generic type the caller can later get back: logBool reads any
        /// nonzero first byte as true and writes 1 or 0. logSInt writes (byte)v, so -1 is stored as
        /// 255 and read back through (sbyte) as -1. The BitConverter cases use the machine's byte
        /// order.
        /// </summary>
        private UserVariable Wrap(Api.UserVariable variable)
        {
            switch (variable.Type)
            {
                case KsLogDataType.logBool: return Typed(variable, b => b[0] != 0, v => new[] { (byte)(v ? 1 : 0) });
                case KsLogDataType.logByte: return Typed(variable, b => b[0], v => new[] { v });
                case KsLogDataType.logSInt: return Typed(variable, b => (sbyte)b[0], v => new[] { (byte)v });
                // Word and Int are both 2 bytes, ushort and short; DWord/DInt are uint/int and
                // LWord/LInt ulong/long, so the "Int" name here means the 16-bit signed type.
                case KsLogDataType.logWord: return Typed(variable, b => BitConverter.ToUInt16(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logInt: return Typed(variable, b => BitConverter.ToInt16(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logDWord: return Typed(variable, b => BitConverter.ToUInt32(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logDInt: return Typed(variable, b => BitConverter.ToInt32(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logFloat: return Typed(variable, b => BitConverter.ToSingle(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logLWord: return Typed(variable, b => BitConverter.ToUInt64(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logLInt: return Typed(variable, b => BitConverter.ToInt64(b, 0), BitConverter.GetBytes);
                case KsLogDataType.logDouble: return Typed(variable, b => BitConverter.ToDouble(b, 0), BitConverter.GetBytes);
                // Directories and any type without a case get the plain, untyped UserVariable,
                // which is why every typed getter answers null for them.
                default: return new UserVariable(_subsystem.aPI, variable);
            }
        }

        /// <summary>
        /// Lists the children of Parent, or the top level when Of gives null, wraps each one,
        /// applies the optional predicate, then keeps only items of type T through OfType. For
        /// example, GetAllByteVariables on a folder holding one logByte and one logDouble returns a
        /// list of one. The result is a copied snapshot, so later runtime changes do not appear in
        /// it.
        /// </summary>
        private ReadOnlyCollection<T> All<T>(IUserVariable Parent, Func<UserVariable, bool> select = null) where T : IUserVariable
        {
            return new ReadOnlyCollection<T>(Value("GetVariables", _subsystem.aPI.GetVariables(Of(Parent)))
                .Select(Wrap).Where(v => select == null || select(v)).OfType<T>().ToList());
        }

        /// <summary>
        /// Reports existence from the error code alone: any error from GetVariable, not only "not
        /// found", gives false, and nothing is thrown.
        /// </summary>
        public bool Exists(string Name, IUserVariable Parent = null) => _subsystem.aPI.GetVariable(Name, Of(Parent)).ErrorId == KsError.errNoError;

        /// <summary>
        /// The variable is typed by the type the runtime reports back, not by the Type argument.
        /// FolderSize is only passed through here and by AddDirectoryVariable; the typed adds leave
        /// it at 0.
        /// </summary>
        public IUserVariable AddVariable(string Name, KsLogDataType Type, IUserVariable Parent = null, long FolderSize = 0) =>
            Wrap(Value("AddVariable", _subsystem.aPI.AddVariable(Name, Type, Of(Parent), FolderSize)));
        /// <summary>
        /// These use a direct cast, so an add whose reported type does not match throws
        /// InvalidCastException instead of returning null.
        /// </summary>
        public IUserVariable<bool> AddBoolVariable(string Name, IUserVariable Parent = null) => (IUserVariable<bool>)AddVariable(Name, KsLogDataType.logBool, Parent);
        public IUserVariable<byte> AddByteVariable(string Name, IUserVariable Parent = null) => (IUserVariable<byte>)AddVariable(Name, KsLogDataType.logByte, Parent);
        public IUserVariable<sbyte> AddSIntVariable(string Name, IUserVariable Parent = null) => (IUserVariable<sbyte>)AddVariable(Name, KsLogDataType.logSInt, Parent);
        public IUserVariable<ushort> AddWordVariable(string Name, IUserVariable Parent = null) => (IUserVariable<ushort>)AddVariable(Name, KsLogDataType.logWord, Parent);
        public IUserVariable<short> AddIntVariable(string Name, IUserVariable Parent = null) => (IUserVariable<short>)AddVariable(Name, KsLogDataType.logInt, Parent);
        public IUserVariable<uint> AddDWordVariable(string Name, IUserVariable Parent = null) => (IUserVariable<uint>)AddVariable(Name, KsLogDataType.logDWord, Parent);
        public IUserVariable<int> AddDIntVariable(string Name, IUserVariable Parent = null) => (IUserVariable<int>)AddVariable(Name, KsLogDataType.logDInt, Parent);
        public IUserVariable<float> AddFloatVariable(string Name, IUserVariable Parent = null) => (IUserVariable<float>)AddVariable(Name, KsLogDataType.logFloat, Parent);
        public IUserVariable<ulong> AddLWordVariable(string Name, IUserVariable Parent = null) => (IUserVariable<ulong>)AddVariable(Name, KsLogDataType.logLWord, Parent);
        public IUserVariable<long> AddLIntVariable(string Name, IUserVariable Parent = null) => (IUserVariable<long>)AddVariable(Name, KsLogDataType.logLInt, Parent);
        public IUserVariable<double> AddDoubleVariable(string Name, IUserVariable Parent = null) => (IUserVariable<double>)AddVariable(Name, KsLogDataType.logDouble, Parent);
        public IUserVariable AddDirectoryVariable(string Name, IUserVariable Parent = null, long FolderSize = 0) => AddVariable(Name, KsLogDataType.logDirectory, Parent, FolderSize);

        /// <summary>The typed getters answer null for a variable of another type.</summary>
        public IUserVariable GetVariable(string Name, IUserVariable Parent = null) => Wrap(Value("GetVariable", _subsystem.aPI.GetVariable(Name, Of(Parent))));
        /// <summary>
        /// A name that does not exist still throws a KsException from Value inside GetVariable;
        /// only a type mismatch gives null.
        /// </summary>
        public IUserVariable<bool> GetBoolVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<bool>;
        public IUserVariable<byte> GetByteVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<byte>;
        public IUserVariable<sbyte> GetSIntVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<sbyte>;
        public IUserVariable<ushort> GetWordVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<ushort>;
        public IUserVariable<short> GetIntVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<short>;
        public IUserVariable<uint> GetDWordVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<uint>;
        public IUserVariable<int> GetDIntVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<int>;
        public IUserVariable<float> GetFloatVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<float>;
        public IUserVariable<ulong> GetLWordVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<ulong>;
        public IUserVariable<long> GetLIntVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<long>;
        public IUserVariable<double> GetDoubleVariable(string Name, IUserVariable Parent = null) => GetVariable(Name, Parent) as IUserVariable<double>;
        public IUserVariable GetDirectoryVariable(string Name, IUserVariable Parent = null)
        {
            // The cast holds because Wrap returns a UserVariable in every case; the check then
            // reads the runtime type directly, since directories have no generic form to test with
            // as.
            UserVariable variable = (UserVariable)GetVariable(Name, Parent);
            return variable.variable.Type == KsLogDataType.logDirectory ? variable : null;
        }

        /// <summary>
        /// No filter is applied, so directories and variables of every data type appear together.
        /// </summary>
        public ReadOnlyCollection<IUserVariable> GetAllVariables(IUserVariable Parent = null) => All<IUserVariable>(Parent);
        public ReadOnlyCollection<IUserVariable<bool>> GetAllBoolVariables(IUserVariable Parent = null) => All<IUserVariable<bool>>(Parent);
        public ReadOnlyCollection<IUserVariable<byte>> GetAllByteVariables(IUserVariable Parent = null) => All<IUserVariable<byte>>(Parent);
        public ReadOnlyCollection<IUserVariable<sbyte>> GetAllSIntVariables(IUserVariable Parent = null) => All<IUserVariable<sbyte>>(Parent);
        public ReadOnlyCollection<IUserVariable<ushort>> GetAllWordVariables(IUserVariable Parent = null) => All<IUserVariable<ushort>>(Parent);
        public ReadOnlyCollection<IUserVariable<short>> GetAllIntVariables(IUserVariable Parent = null) => All<IUserVariable<short>>(Parent);
        public ReadOnlyCollection<IUserVariable<uint>> GetAllDWordVariables(IUserVariable Parent = null) => All<IUserVariable<uint>>(Parent);
        public ReadOnlyCollection<IUserVariable<int>> GetAllDIntVariables(IUserVariable Parent = null) => All<IUserVariable<int>>(Parent);
        public ReadOnlyCollection<IUserVariable<float>> GetAllFloatVariables(IUserVariable Parent = null) => All<IUserVariable<float>>(Parent);
        public ReadOnlyCollection<IUserVariable<ulong>> GetAllLWordVariables(IUserVariable Parent = null) => All<IUserVariable<ulong>>(Parent);
        public ReadOnlyCollection<IUserVariable<long>> GetAllLIntVariables(IUserVariable Parent = null) => All<IUserVariable<long>>(Parent);
        public ReadOnlyCollection<IUserVariable<double>> GetAllDoubleVariables(IUserVariable Parent = null) => All<IUserVariable<double>>(Parent);
        /// <summary>
        /// Directories are plain UserVariable objects and cannot be told apart by OfType, so the
        /// predicate tests the underlying runtime type instead.
        /// </summary>
        public ReadOnlyCollection<IUserVariable> GetAllDirectoryVariables(IUserVariable Parent = null) =>
            All<IUserVariable>(Parent, v => v.variable.Type == KsLogDataType.logDirectory);
    }
}
