using System.Collections.ObjectModel;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Class
{	
	/// <summary>
	/// Base interface for user variable which cannot be accessed directly.
	/// </summary>
	/// <remarks>
	/// Users should use the generic interface <see cref="IUserVariable{T}"/>.
	/// </remarks>
	public interface IUserVariable
	{
		/// <summary>
		/// Returns the variable name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Returns true if the variable has been removed.
		/// </summary>
		bool Removed { get; }

		/// <summary>
		/// Removes the variable from KINGSTAR memory.
		/// </summary>
		void Remove();
	}

	/// <summary>
	/// User variable interface.
	/// </summary>
	/// <typeparam name="T">The variable type.</typeparam>
	public interface IUserVariable<T> : IUserVariable
	{
		/// <summary>
		/// Returns the variable value.
		/// </summary>
		T GetValue();

		/// <summary>
		/// Sets the variable value.
		/// </summary>
		/// <param name="Value">The variable value.</param>
		void SetValue(T Value);
	}

	/// <summary>
	/// Provides creation and retrieval of user variables.
	/// </summary>
	public interface IVariableRepository
	{
		/// <summary>
		/// Returns true if a user variable with the specified name exists. 
		/// </summary>
		bool Exists(string Name);

		/// <summary>
		/// Add a new variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <param name="Type">The variable type.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable AddVariable(string Name, KsLogDataType Type);

		/// <summary>
		/// Add a new bool variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<bool> AddBoolVariable(string Name);

		/// <summary>
		/// Add a new byte variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<byte> AddByteVariable(string Name);

		/// <summary>
		/// Add a new sbyte variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<sbyte> AddSIntVariable(string Name);

		/// <summary>
		/// Add a new ushort variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<ushort> AddWordVariable(string Name);

		/// <summary>
		/// Add a new short variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<short> AddIntVariable(string Name);

		/// <summary>
		/// Add a new uint variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<uint> AddDWordVariable(string Name);

		/// <summary>
		/// Add a new int variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<int> AddDIntVariable(string Name);

		/// <summary>
		/// Add a new float variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<float> AddFloatVariable(string Name);

		/// <summary>
		/// Add a new ulong variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<ulong> AddLWordVariable(string Name);

		/// <summary>
		/// Add a new long variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<long> AddLIntVariable(string Name);

		/// <summary>
		/// Add a new double variable to KINGSTAR memory if it does not exist.
		/// </summary>
		/// <param name="Name">The name of the variable.</param>
		/// <returns>The variable if creation succeeded, else null.</returns>
		IUserVariable<double> AddDoubleVariable(string Name);

		/// <summary>
		/// Find a user variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable GetVariable(string Name);

		/// <summary>
		/// Find a bool variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<bool> GetBoolVariable(string Name);

		/// <summary>
		/// Find a byte variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<byte> GetByteVariable(string Name);

		/// <summary>
		/// Find a sbyte variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<sbyte> GetSIntVariable(string Name);

		/// <summary>
		/// Find a ushort variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<ushort> GetWordVariable(string Name);

		/// <summary>
		/// Find a short variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<short> GetIntVariable(string Name);

		/// <summary>
		/// Find a uint variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<uint> GetDWordVariable(string Name);

		/// <summary>
		/// Find a int variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<int> GetDIntVariable(string Name);

		/// <summary>
		/// Find a float variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<float> GetFloatVariable(string Name);

		/// <summary>
		/// Find a ulong variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<ulong> GetLWordVariable(string Name);

		/// <summary>
		/// Find a long variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<long> GetLIntVariable(string Name);

		/// <summary>
		/// Find a double variable by name.
		/// </summary>
		/// <param name="Name">Name of the variable to find.</param>
		/// <returns>The variable if found, else null.</returns>
		IUserVariable<double> GetDoubleVariable(string Name);

		/// <summary>
		/// Get all defined user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable> GetAllVariables();

		/// <summary>
		/// Get all defined bool user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<bool>> GetAllBoolVariables();

		/// <summary>
		/// Get all defined byte user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<byte>> GetAllByteVariables();

		/// <summary>
		/// Get all defined sbyte user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<sbyte>> GetAllSIntVariables();

		/// <summary>
		/// Get all defined ushort user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<ushort>> GetAllWordVariables();

		/// <summary>
		/// Get all defined short user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<short>> GetAllIntVariables();

		/// <summary>
		/// Get all defined uint user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<uint>> GetAllDWordVariables();

		/// <summary>
		/// Get all defined int user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<int>> GetAllDIntVariables();

		/// <summary>
		/// Get all defined float user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<float>> GetAllFloatVariables();

		/// <summary>
		/// Get all defined ulong user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<ulong>> GetAllLWordVariables();

		/// <summary>
		/// Get all defined long user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<long>> GetAllLIntVariables();

		/// <summary>
		/// Get all defined double user variables.
		/// </summary>
		ReadOnlyCollection<IUserVariable<double>> GetAllDoubleVariables();
	}
}
