/*
 * Builds one row that describes how an output reacts to a single journal event code. The
 * constructor takes the three reaction flags from the DeviceBlockOutput2 instance, querying its
 * EvActivation, EvDeactivation and EvDeactivationAlways collections with the same code. It then
 * finds the display text by scanning JournalIDMessage.Ev. UpdateFlags is a separate step that
 * passes the flag names on, because the auto-properties report nothing when they are assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace SolteRex
{
    public class ReactEvent : ModuleNotifyBase
    {
        public string Category { get; set; }
        /// <summary>
        /// Display text for ReactEvCode. It stays "&lt;not found&gt;" when no entry in
        /// JournalIDMessage.Ev has this code. Otherwise it holds either a string from the
        /// application resources or the message stored in the matching table entry.
        /// </summary>
        public string ReactEv { get; set; }
        public ushort ReactEvCode { get; set; }
        public bool ReactActivate { get; set; }
        public bool ReactDeactivate { get; set; }
        public bool ReactDeactivateImmediately { get; set; }
        public bool CheckEnabled { get; set; }
        public int IdxReactEv { get; set; }


        /// <summary>
        /// The index, category and checkEnabled arguments are only stored. The code drives both the
        /// flag lookups and the text lookup, and dbo2 is used only inside this constructor, not
        /// kept.
        /// </summary>
        public ReactEvent(int index, string category, ushort code, DeviceBlockOutput2 dbo2, bool checkEnabled)
        {
            IdxReactEv = index;
            ReactEvCode = code;
            Category = category;
            // Each flag is read once here as a plain bool, so later changes inside dbo2 do not
            // reach this object until the properties are assigned again.
            ReactActivate = dbo2.EvIsEnabled(dbo2.EvActivation, code);
            ReactDeactivate = dbo2.EvIsEnabled(dbo2.EvDeactivation, code);
            ReactDeactivateImmediately = dbo2.EvIsEnabled(dbo2.EvDeactivationAlways, code);
            // Placeholder that survives when the loop below finds no matching _nEventID.
            ReactEv = "<not found>";
            CheckEnabled = checkEnabled;

            // Linear scan of the table. The break after the switch stops at the first matching
            // entry, so any later entry with the same ID is ignored.
            foreach (JournalIDMessage.JournalIDMessageStruct i in JournalIDMessage.Ev)
            {
                if (ReactEvCode == i._nEventID)
                {
                    // Switching on code is the same as switching on ReactEvCode, which was set
                    // from it above. Listed codes take their text from a named application
                    // resource instead of the table message, and FindResource throws if a key is
                    // missing. A listed code that has no table entry never reaches this switch and
                    // keeps "<not found>".
                    switch (code)
                    {
                        case 0x030A:
                            ReactEv = Application.Current.FindResource("registeredElectronicKeyRead").ToString();
                            break;
                        case 0x0380:
                            ReactEv = Application.Current.FindResource("disarming").ToString();
                            break;
                        case 0x0381:
                            ReactEv = Application.Current.FindResource("takingUnderGuard").ToString();
                            break;
                        case 0x0304:
                            ReactEv = Application.Current.FindResource("forbiddenElectronicKey").ToString();
                            break;
                        case 0x030E:
                            ReactEv = Application.Current.FindResource("unknownPasscode").ToString();
                            break;
                        case 0x0374:
                            ReactEv = Application.Current.FindResource("flAlTT").ToString();
                            break;
                        case 0x0375:
                            ReactEv = Application.Current.FindResource("alarmShort").ToString();
                            break;
                        case 0x0376:
                            ReactEv = Application.Current.FindResource("alarmBreak").ToString();
                            break;
                        case 0x039E:
                            ReactEv = Application.Current.FindResource("silentAlarm").ToString();
                            break;
                        case 0x039C:
                            ReactEv = Application.Current.FindResource("silentAlarmShortCircuit").ToString();
                            break;
                        case 0x039D:
                            ReactEv = Application.Current.FindResource("silentAlarmBreak").ToString();
                            break;
                        case 0x0397:
                            ReactEv = Application.Current.FindResource("recoveryAfterAlarm").ToString();
                            break;
                        case 0x03A3:
                            ReactEv = Application.Current.FindResource("alarmPanicButton2").ToString();
                            break;
                        case 0x03BA:
                            ReactEv = Application.Current.FindResource("silentAlarmPanicButton").ToString();
                            break;
                        case 0x03A4:
                            ReactEv = Application.Current.FindResource("recoveryPanicButton").ToString();
                            break;
                        case 0x037C:
                            ReactEv = Application.Current.FindResource("fire").ToString();
                            break;
                        case 0x03A0:
                            ReactEv = Application.Current.FindResource("normaAfterFire").ToString();
                            break;
                        case 0x03B5:
                            ReactEv = Application.Current.FindResource("fire2").ToString();
                            break;
                        case 0x03B7:
                            ReactEv = Application.Current.FindResource("normaAfterFire2").ToString();
                            break;
                        case 0x0394:
                            ReactEv = Application.Current.FindResource("loopFailureShortCircuit").ToString();
                            break;
                        case 0x0395:
                            ReactEv = Application.Current.FindResource("failurePickUpLoopBreak").ToString();
                            break;
                        case 0x0396:
                            ReactEv = Application.Current.FindResource("failureToTakeLoop").ToString();
                            break;
                        case 0x0398:
                            ReactEv = Application.Current.FindResource("failureRestore").ToString();
                            break;
                        case 0x0415:
                            ReactEv = Application.Current.FindResource("enableProcessLoop").ToString();
                            break;
                        case 0x03D0:
                            ReactEv = Application.Current.FindResource("alarmWaterLeak").ToString();
                            break;
                        case 0x03D1:
                            ReactEv = Application.Current.FindResource("recoveryWaterLeak").ToString();
                            break;
                        case 0x03D2:
                            ReactEv = Application.Current.FindResource("alarmGasLeak").ToString();
                            break;
                        case 0x03D3:
                            ReactEv = Application.Current.FindResource("recoveryGasLeak").ToString();
                            break;
                        case 0x03D4:
                            ReactEv = Application.Current.FindResource("alarmEmergencySensor").ToString();
                            break;
                        case 0x03D5:
                            ReactEv = Application.Current.FindResource("recoveryEmergencySensor").ToString();
                            break;
                        case 0x0310:
                            ReactEv = Application.Current.FindResource("possibleCellularJamming").ToString();
                            break;
                        case 0x0311:
                            ReactEv = Application.Current.FindResource("channelRecoveryAfterPossibleSuppression").ToString();
                            break;
                        case 0x03C6:
                            ReactEv = Application.Current.FindResource("sensorCommunicationLoss").ToString();
                            break;
                        case 0x03C7:
                            ReactEv = Application.Current.FindResource("sensorReconnect").ToString();
                            break;
                        case 0x0416:
                            ReactEv = Application.Current.FindResource("processLoopShutdown").ToString();
                            break;
                        // Any other code that matched takes the message text stored in the table
                        // entry itself.
                        default:
                            ReactEv = i._szMessage;
                            break;
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Passes the three flag property names to OnPropertyChanged. Callers must invoke this
        /// after assigning ReactActivate, ReactDeactivate or ReactDeactivateImmediately, because
        /// those auto-property setters do not call it. Category, ReactEv and the other properties
        /// are not reported here.
        /// </summary>
        public void UpdateFlags()
        {
            OnPropertyChanged("ReactActivate");
            OnPropertyChanged("ReactDeactivate");
            OnPropertyChanged("ReactDeactivateImmediately");
        }
    }
}
