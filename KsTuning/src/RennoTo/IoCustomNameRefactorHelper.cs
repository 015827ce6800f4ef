/*
 * Supplies the IO-module steps of a custom-name rename run by CustomNameRefactorHelperBase:
 * setting the tree caption, recreating the module's global variable, and renaming DI and DO
 * variables tied to the old name. The rename step rebuilds the variable lists from the global PLC
 * variables and finds names containing the old name. It then asks the user once, showing one
 * sample rename, and refactors each match. Unless the user declines, it ends by saving and
 * refreshing the globals.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System;
using System.Linq;

namespace KsTuning.RennoTo
{
    public class IoCustomNameRefactorHelper: CustomNameRefactorHelperBase
    {
        AlFramework _alframework;
        IIoConfig _ioConfig;
        IoVarManager _ioVarManager;
        ISlaves _slaves;
        /// <summary>
        /// Logger named after the declaring type.
        /// </summary>
        static ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public IoCustomNameRefactorHelper(AlFramework alframework, ISlaves slaves, IKLabData rennotoData, IIoConfig ioConfig, IoVarManager ioVarManager)
            :base(alframework, rennotoData, ioConfig)
        {
            this._alframework = alframework;
            this._slaves = slaves;
            this._ioConfig = ioConfig;
            this._ioVarManager = ioVarManager;
        }
        
        protected override void SetTreeNodeCaption()
        {
            IoHelper.SetTreeNodeCaption(_ioConfig, _slaves, _alframework);
        }
        
        protected override void RenameRelatedVairables(string originalName, string newName)
        {
			// Lists are rebuilt from the global PLC variables first so the search below sees
			// current names.
			IoHelper.RecreateIoVars_ByGlobalPlcVars(_alframework, _slaves);
			
			// A plain substring test: with old name M1, both M1_In and M10_In match, and M10_In
			// would become newName followed by 0_In.
			var toBeRefactored = _ioVarManager.DiVariables.Union(_ioVarManager.DoVariables)
				                              .Where(d => d.VarName.Contains(originalName))
				                              .ToList();
			
			if (toBeRefactored.Count > 0)
			{
				var message = LAN.DO_U_WANT_TO_REFACTOR_VARIABLS_RELATED
					+ Environment.NewLine + Environment.NewLine
					+ LAN.FOR_EXAMPLE
					+ " " + $"{toBeRefactored[0].VarName} --> "
					+ $"{toBeRefactored[0].VarName.Replace(originalName, newName)}"
					+ Environment.NewLine + Environment.NewLine
					+ LAN.AUTO_SAVE_AFTERWARD_IF_YES;
                
                // One Yes or No answer covers every match; declining returns before the Save
                // below.
                bool doRefactor = KMessageBox.Show(Locator.MainWindow,
				                                   message, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes;
				
				if (!doRefactor)
				{
					return;
				}
				
				foreach (var v in toBeRefactored)
				{
					string newVarName = v.VarName.Replace(originalName, newName);

					// A failure on one variable is logged and the loop goes on with the rest.
					try
					{
						bool result;
						AlFramework.SaveAndRefactorVariableName(_alframework, v.VarName, newVarName, out result);

						if (!result)
						{
							v.SetVarName(newVarName);
						}
					}

					catch (Exception ex)
					{
						_logger.Error(ex.ToString());
					}
				}
			}

			// Also reached when nothing matched, so the rename is still saved.
			_alframework.Save();
			_alframework.RefreshGlobalVariables();
        }
        
        protected override void CreateGlobalVarAndSetTreeNodeCaption(bool refreshVars)
        {
            IoHelper.CreateGlobalVarAndSetTreeNodeCaption(this._ioConfig, this._slaves, this._alframework, refreshVars);
        }
    }
}
