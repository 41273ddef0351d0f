/*
 * Builds a WPF context menu for a partite control and reports which item was clicked through a
 * callback. The constructor creates every menu item up front and subscribes each one to the shared
 * ItemClick handler, but adds none of them to Items. Init then stores the target control and the
 * callback and adds only the guard pair or the output pair, depending on the target's type. On a
 * click, ItemClick matches the clicked MenuItem against the fields by reference, turns it into a
 * PartiteContextMenuOperation and passes it, with the stored target, to the callback. Init must
 * therefore run before any item can be clicked.
 */
using System.Windows.Controls;
using System.Windows;
using SolteRex;

namespace ValsaNex
{
    public class PartiteContextMenu : ContextMenu
    {
        /// <summary>
        /// Callback that ItemClick invokes. Only Init assigns it, so it stays null until Init has
        /// run.
        /// </summary>
        private PartiteContexMenuItemClick _click;
        /// <summary>
        /// Target control captured by Init and handed back unchanged as the third callback
        /// argument.
        /// </summary>
        private PartiteBaseControl _item;

        /// <summary>
        /// ItemClick identifies these items by reference equality. An item maps to an operation
        /// only while its field still holds the same instance that the constructor subscribed.
        /// </summary>
        public MenuItem ItemGuardOn;
        public MenuItem ItemGuardOff;
        public MenuItem ItemDelete;
        public MenuItem ItemOutputOn;
        public MenuItem ItemOutputOff;

        /// <summary>
        /// Tactic items have no fixed text; their headers come from the matching OutputTactic
        /// value's ToText().
        /// </summary>
        public MenuItem ItemTacticSiren;
        public MenuItem ItemTacticFault;
        public MenuItem ItemTacticLamp;
        public MenuItem ItemTacticRemote;
        public MenuItem ItemTacticFire;
        public MenuItem ItemTacticTermostat;
        public MenuItem ItemTacticEmergencyChannel;

        /// <summary>
        /// Although ItemTactic is subscribed to ItemClick, no branch there matches it, so clicking
        /// it returns without calling the callback.
        /// </summary>
        public MenuItem ItemTactic;

        /// <summary>
        /// Every item gets the same ItemClick handler. The menu's Items collection stays empty
        /// until Init adds to it.
        /// </summary>
        public PartiteContextMenu()
            :
            base()
        {
            ItemGuardOn = new MenuItem();
            ItemGuardOn.Header = "Поставить на охрану";
            ItemGuardOn.Click += ItemClick;

            ItemGuardOff = new MenuItem();
            ItemGuardOff.Header = "Снять с охраны";
            ItemGuardOff.Click += ItemClick;

            ItemDelete = new MenuItem();
            ItemDelete.Header = "Удалить";
            ItemDelete.Click += ItemClick;

            ItemOutputOn = new MenuItem();
            ItemOutputOn.Header = "Включить выход";
            ItemOutputOn.Click += ItemClick;

            ItemOutputOff = new MenuItem();
            ItemOutputOff.Header = "Выключить выход";
            ItemOutputOff.Click += ItemClick;

            ItemTactic = new MenuItem();
            ItemTactic.Header = "Установить тактику";
            ItemTactic.Click += ItemClick;

            ItemTacticSiren = new MenuItem();
            ItemTacticSiren.Header = OutputTactic.Siren.ToText();
            ItemTacticSiren.Click += ItemClick;

            ItemTacticFault = new MenuItem();
            ItemTacticFault.Header = OutputTactic.Fault.ToText();
            ItemTacticFault.Click += ItemClick;

            ItemTacticLamp = new MenuItem();
            ItemTacticLamp.Header = OutputTactic.Lamp.ToText();
            ItemTacticLamp.Click += ItemClick;

            ItemTacticRemote = new MenuItem();
            ItemTacticRemote.Header =OutputTactic.Remote.ToText();
            ItemTacticRemote.Click += ItemClick;

            ItemTacticFire = new MenuItem();
            ItemTacticFire.Header = OutputTactic.FireAuto.ToText();
            ItemTacticFire.Click += ItemClick;

            ItemTacticTermostat = new MenuItem();
            ItemTacticTermostat.Header = OutputTactic.Thermometer.ToText();
            ItemTacticTermostat.Click += ItemClick;

            ItemTacticEmergencyChannel = new MenuItem();
            ItemTacticEmergencyChannel.Header = OutputTactic.EmergencyChannel.ToText();
            ItemTacticEmergencyChannel.Click += ItemClick;
        }

        /// <summary>
        /// Stores the target and callback before checking the type. For types other than Razdel
        /// and Output it returns false and adds no items. Razdels get the guard pair and outputs
        /// get the output pair.
        /// </summary>
        public bool Init(PartiteBaseControl item, PartiteContexMenuItemClick click)
        {
            // Both fields are set before the type check, so even a rejected type leaves the target
            // and callback stored. A null item throws when its Typ is read.
            _item = item;
            _click = click;

            switch (item.Typ)
            {
                case PartiteTyp.Razdel:
                    Items.Add(ItemGuardOn);
                    Items.Add(ItemGuardOff);
                    break;
                case PartiteTyp.Output:
                    Items.Add(ItemOutputOn);
                    Items.Add(ItemOutputOff);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Items that match no field, and senders that are not a MenuItem (the cast yields null),
        /// fall through to the final else and return without a callback.
        /// </summary>
        private void ItemClick(object sender, RoutedEventArgs e)
        {
            PartiteContextMenuOperation operation;
            MenuItem item = sender as MenuItem;

            if (item == ItemGuardOn)
                operation = PartiteContextMenuOperation.GuardOn;
            else if (item == ItemGuardOff)
                operation = PartiteContextMenuOperation.GuardOff;                
            else if (item == ItemOutputOn)
                operation = PartiteContextMenuOperation.OutputOn;
            else if (item == ItemOutputOff)
                operation = PartiteContextMenuOperation.OutputOff;
            else if (item == ItemDelete)
                operation = PartiteContextMenuOperation.Delete;
            else if (item == ItemTacticSiren)
                operation = PartiteContextMenuOperation.TacticSiren;
            else if (item == ItemTacticFault)
                operation = PartiteContextMenuOperation.TacticFault;
            else if (item == ItemTacticLamp)
                operation = PartiteContextMenuOperation.TacticLamp;
            else if (item == ItemTacticRemote)
                operation = PartiteContextMenuOperation.TacticRemote;
            else if (item == ItemTacticFire)
                operation = PartiteContextMenuOperation.TacticFire;
            else if (item == ItemTacticTermostat)
                operation = PartiteContextMenuOperation.TacticTermostat;
            else if (item == ItemTacticEmergencyChannel)
                operation = PartiteContextMenuOperation.TacticEmergencyChannel;
            else
                return;

            // Passes the clicked MenuItem, the mapped operation and the target from Init. For
            // example, clicking ItemOutputOff calls _click(ItemOutputOff, OutputOff, _item).
            _click(item, operation, _item);
        }
    }
}
