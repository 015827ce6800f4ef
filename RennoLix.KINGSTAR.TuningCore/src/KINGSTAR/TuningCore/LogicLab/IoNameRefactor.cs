/*
 * Supplies the IO-module steps of the rename workflow in VarNameRefactorBase. The model name is
 * the module config's CustomName value, the global variable and tree caption come from IoHelper,
 * and only the KsMain script is rewritten. The class also overrides the related-variable hook.
 * After the module itself is renamed, DI and DO variables that carry the old module name can then
 * be renamed too, once the user agrees.
 */
using System;
using System.Linq;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using log4net;
using System.Windows;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RennoLix.KINGSTAR.TuningCore.LogicLab
{
    public class IoNameRefactor : VarNameRefactorBase
    {
        private readonly AlFramework _alframework;
        private readonly IStProcessor _stProcessor;
        private readonly IIoConfig _ioConfig;
        private readonly IoVarManager _ioVarManager;
        private readonly IIoVarFactory _ioVarFactory;
        private readonly IModules _modules;
        private readonly IKMessageBoxService _messageBoxService;
        /// <summary>
        /// Logger named after the declaring type, which reflection finds at type initialization; it
        /// records per-variable rename failures.
        /// </summary>
        private readonly static ILog _logger = LogManager.GetLogger( MethodInfo.GetCurrentMethod().DeclaringType );

        public IoNameRefactor(IIoConfig ioConfig, AlFramework alframework, IModules modules, IStProcessor stProcessor,
            IoVarManager ioVarManager, IIoVarFactory ioVarFactory, IKMessageBoxService messageBoxService)
            : base(alframework, messageBoxService)
        {
            _alframework = alframework;
            _stProcessor = stProcessor;
            _modules = modules;
            _ioConfig = ioConfig;
            _ioVarManager = ioVarManager;
            _ioVarFactory = ioVarFactory;
            _messageBoxService = messageBoxService;
        }

        protected override void SetTreeNodeCaption()
        {
            IoHelper.SetTreeNodeCaption(_ioConfig, _modules, _alframework);
        }

        /// <summary>
        /// After the module is renamed, offers to rename every DI and DO variable whose name
        /// contains the old name as a whole name.
        /// </summary>
        protected override void RenameRelatedVairables( string originalName, string newName )
        {
            // Runs before the DI and DO lists are queried, so the match below sees whatever this
            // call leaves in the variable manager.
            IoHelper.RecreateIoVars_ByGlobalPlcVars( _alframework, _alframework, _modules, _ioVarFactory );
            // The old name matches only when it is not part of a longer name, and only its first
            // such occurrence is replaced. For example, with old name "IO1", "IO10_x" is not matched.
            var namePattern = ModuleNamePattern( originalName );
            // Union drops items that compare equal, so a variable object held in both lists is
            // renamed only once.
            var relatedVars = _ioVarManager.DiVariables.Union( _ioVarManager.DoVariables ).Where( a => namePattern.IsMatch( a.VarName ) ).ToList();
            if ( relatedVars.Count > 0 )
            {
                // The preview shows only the first match, using the same single replacement that
                // the loop applies.
                var desc =
                LAN.DO_U_WANT_TO_REFACTOR_VARIABLS_RELATED + Environment.NewLine + Environment.NewLine +
                LAN.FOR_EXAMPLE + " " +
                relatedVars[0].VarName + " --> " + namePattern.Replace( relatedVars[0].VarName, m => newName, 1 ) + Environment.NewLine + Environment.NewLine +
                LAN.AUTO_SAVE_AFTERWARD_IF_YES;
                // Any answer other than Yes returns at once, which also skips the Save and the
                // refresh at the end of the method.
                if ( _messageBoxService.ShowDialogue( desc, MessageBoxButton.YesNo ) != MessageBoxResult.Yes )
                    return;

                foreach ( var v in relatedVars )
                {
                    var newVarName = namePattern.Replace( v.VarName, m => newName, 1 );
                    // Each rename is independent: an exception is logged and the loop moves on.
                    // The in-memory name changes only when the framework reports no error, so a
                    // failed variable keeps its old name.
                    try
                    {
                        bool isError;
                        AlFramework.SaveAndRefactorVariableName( _alframework, v.VarName, newVarName, _messageBoxService, out isError );
                        if ( !isError )
                        {
                            v.SetVarName( newVarName );
                        }
                    }
                    catch ( Exception ex )
                    {
                        _logger.Error( ex.ToString() );
                        continue;
                    }
                }
            }

            // Also reached when no related variable matched, so the project is saved and the
            // globals are refreshed on that path too.
            _alframework.Save();
            _alframework.RefreshGlobalVariables();
        }

        private static Regex ModuleNamePattern( string name )
        {
            // Only ASCII letters and digits count as name characters, so an underscore acts as a
            // boundary. For example, with old name IO1 and new name DI2, IO1_x becomes DI2_x.
            // Regex.Escape makes any special character in the name literal.
            return new Regex( "(?<![A-Za-z0-9])" + Regex.Escape( name ) + "(?![A-Za-z0-9])" );
        }

        protected override void CreateGlobalVar()
        {
            IoHelper.AddIoGlobalVar(_ioConfig, _alframework);
        }

        protected override string GetModelName()
        {
            return _ioConfig.CustomName.ConfigValue;
        }

        protected override void SetModelName(string name)
        {
            _ioConfig.CustomName.ConfigValue = name;
        }

        protected override void UpdateStScripts()
        {
            _stProcessor.WriteKsMain();
        }
    }
}
