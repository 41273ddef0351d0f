/*
 * Supplies the display text for one output row: its short label, its configured tactic and its
 * on/off state. The index given at construction selects the entry in both the configuration and
 * the diagnostic output arrays. Every property is computed on read, so Refresh only raises
 * notifications to make bindings fetch the latest model values.
 */
using System;
using SolteRex;

namespace ValsaNex
{
    public class MonitorOutViewModel : ModuleNotifyBase
    {
        private Int32 _idx;
        private MirevelDeviceModel _model;

        public String OutName
        {
            get
            {
				switch (_idx)
				{
					// The first two labels depend on the type. For AX4_01, index 0 is "R" and
					// index 1 is "L"; for other types they are "F" and "R". Indexes 2 and 3 always
					// map to fixed labels, and any index past 3 gives an empty label.
					case 0: if (_model != null && _model.Typ == MirevelDeviceTyp.Mirag_AX4_01) { return "R"; } else { return "F"; }
					case 1: if (_model != null && _model.Typ == MirevelDeviceTyp.Mirag_AX4_01) { return "L"; } else { return "R"; }
					case 2: return "D";
					case 3: return "L";
					default: return "";
				}
            }
        }

		public String Tactic
		{
			get
			{
					// The tactic comes from the configuration block, not from diagnostics. Any
					// tactic value without a case here falls back to the "not defined" text.
					switch (_model.Config.BlockOutputs.Outputs[_idx].Tactic)
					{
						case OutputTactic.Siren:				return "Сирена";
						case OutputTactic.Fault:				return "Лампа неисправность";
						case OutputTactic.Lamp:					return "Лампа режим";
						case OutputTactic.Remote:				return "Удалённое управление";
						case OutputTactic.Fire:					return "Пожар";
						case OutputTactic.Termostat:			return "Терморегулятор";
						case OutputTactic.EmergencyChannel:		return "Авария канала связи";
						case OutputTactic.ActivateModeOn:		return "Активировать при взятии";
						case OutputTactic.ActivateModeOff:		return "Активировать при снятии";
						case OutputTactic.MiragAlarm:			return "Сирена (Тревога)";
						default:								return "Не определено";
					}
			}
		}

		public String State
		{
			get
			{
				// Any nonzero state counts as on, and only zero reads as off.
				if (_model.Diag.BlockOutputs.Outputs[_idx].State != 0)
				{
					return "Включен";
				}
				else
				{
					return "Выключен";
				}
			}
		}

		public MonitorOutViewModel(Int32 idx, MirevelDeviceModel model)
        {
			_idx		= idx;
            _model		= model;
        }

        public void Refresh()
        {
            OnPropertyChanged("OutName");
            OnPropertyChanged("State");
            OnPropertyChanged("Tactic");
		}
    }
}
