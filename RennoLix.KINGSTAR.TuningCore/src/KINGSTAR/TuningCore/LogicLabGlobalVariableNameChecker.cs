/*
 * Two ways to tell whether a variable name is taken. One searches the tuning console's name list
 * ignoring case; the other asks the global variable getter for a match.
 */
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 判断变量名称是否在调试控制台中被使用
    /// </summary>
    public class TuningConsoleGlobalVariableNameChecker : IGlobalVariableNameChecker
    {
        private readonly ITuningConsoleVarNamesGetter _varNamesGetter;

        public TuningConsoleGlobalVariableNameChecker(ITuningConsoleVarNamesGetter varNamesGetter)
        {
            this._varNamesGetter = varNamesGetter ?? throw new ArgumentNullException();
        }

        public bool IsNameUsed(string name)
        {
            var allNames = this._varNamesGetter.GetAllNames();
            // Null entries stay null and never match, while a null name throws on ToUpper. ToUpper
            // uses the current culture.
            var allNamesUpper = allNames.Select(a => a?.ToUpper());
            return allNamesUpper.Contains(name.ToUpper());
        }
    }
    /// <summary>
    /// 判断变量名称是否已经被使用过 (Check whether the variable name has been used)
    /// </summary>
    public class LogicLabGlobalVariableNameChecker : IGlobalVariableNameChecker
    {
        private readonly IGlobalVariableGetter _globalVariableGetter;

        public LogicLabGlobalVariableNameChecker(IGlobalVariableGetter globalVariableGetter) 
        {
            this._globalVariableGetter =  globalVariableGetter ?? throw new ArgumentNullException();
        }

        public bool IsNameUsed(string name)
        {
            // Any non-null result counts as used; how names are matched is left to the getter.
            return _globalVariableGetter.GetGlobalVariable(name) != null;
        }
    }
}
