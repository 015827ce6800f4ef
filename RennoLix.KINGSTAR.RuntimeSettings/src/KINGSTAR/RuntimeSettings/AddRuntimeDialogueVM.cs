/*
 * Holds the id and core a dialogue edits for a new runtime instance. Its add command checks the
 * repository for that id first: a duplicate shows a message and writes nothing, otherwise the
 * instance is written and Added is raised.
 */
using GalaSoft.MvvmLight.Command;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// A new KINGSTAR runtime instance: its id, which must not exist yet, and its core.
    /// </summary>
    public class AddRuntimeDialogueVM : PropertyChangedBase
    {
        private readonly IRuntimeDataRepository _repo;
        private readonly IKMessageBoxService _kMessageBoxService;
        private RelayCommand _addCommand;

        public AddRuntimeDialogueVM(int id, int coreAffinity, IList<int> coreAffinities, IRuntimeDataRepository repo, IKMessageBoxService kMessageBoxService)
        {
            Id = id;
            CoreAffinity = coreAffinity;
            CoreAffinities = coreAffinities;
            _repo = repo;
            _kMessageBoxService = kMessageBoxService;
        }

        public event Action Added;

        public int Id { get; set; }

        public int CoreAffinity { get; set; }

        public IList<int> CoreAffinities { get; }

        /// <summary>
        /// Built on first read and cached, so every binding gets the same command. It has no
        /// can-execute check, so the button stays enabled and the duplicate check runs only on
        /// click.
        /// </summary>
        public RelayCommand AddCommand => _addCommand ?? (_addCommand = new RelayCommand(() =>
        {
            if (_repo.Contains(Id))
            {
                _kMessageBoxService.ShowDialogue(LAN.INSTANCE_ALREADY_EXISTS);
                return;
            }
            // Added is raised only after this call returns; if it throws, listeners are not told.
            _repo.AddRuntime(Id, CoreAffinity);
            Added?.Invoke();
        }));
    }
}
