/*
 * Exposes a device model's journal events as an observable collection for WPF binding and decides
 * whether service logs are shown. ApplyViewModel swaps in a new model, copies its events, then
 * signals the visibility property, which is recomputed from the current model on every read.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace SolteRex
{
    public class JournalViewModel : ModuleNotifyBase
    {
        private MirevelDeviceModel _model;
        private ObservableCollection<JournalLogEvent> _journalViewModelColl;
        public ObservableCollection<JournalLogEvent> JournalViewModelColl { get { return _journalViewModelColl; } }

        public Visibility ServiceLogsVisibility
        {
            get
            {
                // Hidden until a model is applied and its config carries a BlockLog.
                if (_model == null) return Visibility.Collapsed;
                if (_model.Config.BlockLog == null) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public JournalViewModel()
        {
            _journalViewModelColl = new ObservableCollection<JournalLogEvent>();
        }

        public void ApplyViewModel(MirevelDeviceModel model)
        {
            // Clearing first means a null model leaves the list empty.
            _journalViewModelColl.Clear();
            _model = model;
            if (model != null)
            {
                foreach (var e in model.JournalEventsList)
                {
                    _journalViewModelColl.Add(e);
                }
                // Raised after _model is replaced so bindings reread visibility against the new
                // model.
                OnPropertyChanged("ServiceLogsVisibility");
            }
        } 
    }
}
