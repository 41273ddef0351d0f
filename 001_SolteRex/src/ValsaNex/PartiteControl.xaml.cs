using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Partition layout of the configuration: one PartiteGroupControl per partition in use, with
    /// the tiles of its zones, users and outputs. Tiles are moved to another partition by dragging,
    /// which rewrites BlockPartite; the right-click menu hands guard and output commands to the
    /// host through the PartiteCallback given to Init.
    /// </summary>
    public partial class PartiteControl : UserControl
    {
        private PartiteCallback _callback;
        private List<PartiteGroupControl> _groups;

        // Перетаскиваемый элемент и его изображение под указателем мыши
        private PartiteBaseControl _dragItem;
        private PartiteDragControl _dragControl;
        private FrameworkElementAdorner _dragAdorner;

        public static DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(MirevelDeviceModel), typeof(PartiteControl));

        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                Refresh();
            }
        }

        public PartiteControl()
        {
            InitializeComponent();
            _groups = new List<PartiteGroupControl>();
        }

        public void Init(PartiteCallback callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Rebuilds the groups from BlockPartite: a partition in use (Normal) gets a group, and each
        /// zone, user and output shows in the group of the partition it belongs to. Tile numbers
        /// count from 1; the partition tile carries the partition's index.
        /// </summary>
        public void Refresh()
        {
            PART_stackPanelGroups.Children.Clear();
            _groups.Clear();

            MirevelDeviceModel model = Model;
            if (model == null || model.Config.BlockPartite == null)
            {
                return;
            }

            DeviceBlockPartite partite = model.Config.BlockPartite;
            DeviceBlockStrings strings = model.Config.BlockStrings;
            List<int> razdels = partite.GetRazdelsList();
            if (razdels == null)
            {
                return;
            }

            int shlsCount = System.Math.Min(MirevelDeviceModelConst.GetShlsCount(model.Typ), partite.Shls.Length);
            int keysCount = System.Math.Min(MirevelDeviceModelConst.GetKeysCount(model.Typ), partite.Keys.Length);
            int outputsCount = System.Math.Min(MirevelDeviceModelConst.GetOutputsCount(model.Typ), partite.Outputs.Length);

            foreach (int razdel in razdels)
            {
                PartiteGroupControl group = new PartiteGroupControl();
                // Group 0 would keep its partition tile in a list; every group here shows its own
                // partition tile, so the indexes start from 1.
                group.Index = _groups.Count + 1;
                group.BaseControl = this;
                // Связанного устройства нет - кнопка связи скрыта
                group.Master = 0;
                group.Add(PartiteTyp.Razdel, razdel);
                if (strings != null)
                {
                    group.SelfCaption = strings.Razdels[razdel];
                }

                for (int i = 0; i < shlsCount; i++)
                {
                    if (partite.Shls[i].Razdel == razdel)
                    {
                        group.Add(PartiteTyp.Shl, i + 1);
                        if (strings != null && !string.IsNullOrEmpty(strings.Shls[i]))
                        {
                            group.SetToolTip(PartiteTyp.Shl, i + 1, strings.Shls[i]);
                        }
                    }
                }
                for (int i = 0; i < keysCount; i++)
                {
                    if (partite.Keys[i].Razdel == razdel)
                    {
                        group.Add(PartiteTyp.User, i + 1);
                        if (strings != null && !string.IsNullOrEmpty(strings.Users[i]))
                        {
                            group.SetToolTip(PartiteTyp.User, i + 1, strings.Users[i]);
                        }
                    }
                }
                for (int i = 0; i < outputsCount; i++)
                {
                    if ((partite.Outputs[i].MaskRazdel & (1u << razdel)) != 0)
                    {
                        group.Add(PartiteTyp.Output, i + 1);
                        if (strings != null && !string.IsNullOrEmpty(strings.Outputs[i]))
                        {
                            group.SetToolTip(PartiteTyp.Output, i + 1, strings.Outputs[i]);
                        }
                    }
                }

                _groups.Add(group);
                PART_stackPanelGroups.Children.Add(group);
            }
        }

        /// <summary>
        /// Writes the partition names shown in the groups into BlockStrings and tells the host, since
        /// a name is edited in its caption and not kept by any tile.
        /// </summary>
        public void Save()
        {
            MirevelDeviceModel model = Model;
            if (model != null && model.Config.BlockStrings != null)
            {
                foreach (PartiteGroupControl group in _groups)
                {
                    int razdel = group.SelfRazdel.Number;
                    if (model.Config.BlockStrings.Razdels[razdel] != group.SelfCaption)
                    {
                        model.Config.BlockStrings.Razdels[razdel] = group.SelfCaption;
                        model.Config.BlockStrings.IsDirty = true;
                    }
                }
            }

            if (_callback != null)
            {
                _callback(PartiteEventTyp.Save, 0, 0);
            }
        }

        /// <summary>
        /// Called by a tile before its drag starts: the groups show the drag, and a copy of the
        /// tile follows the pointer over this control.
        /// </summary>
        public void DragStart(PartiteBaseControl item)
        {
            _dragItem = item;
            foreach (PartiteGroupControl group in _groups)
            {
                group.DragStart(item);
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                _dragControl = new PartiteDragControl();
                _dragControl.DropElement = item;
                _dragControl.IsHitTestVisible = false;
                _dragAdorner = new FrameworkElementAdorner(this);
                _dragAdorner.Child = _dragControl;
                _dragAdorner.IsHitTestVisible = false;
                layer.Add(_dragAdorner);
            }
        }

        /// <summary>
        /// Called by the tile after DoDragDrop has returned, whether or not it was dropped.
        /// </summary>
        public void DragStop(PartiteBaseControl item)
        {
            foreach (PartiteGroupControl group in _groups)
            {
                group.DragStop();
            }

            if (_dragAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(_dragAdorner);
                }
                _dragAdorner = null;
                _dragControl = null;
            }
            _dragItem = null;
        }

        /// <summary>
        /// Opens the menu of the clicked tile; tiles whose type has no menu items get none.
        /// </summary>
        public void ShowContextMenu(PartiteBaseControl item)
        {
            PartiteContextMenu menu = new PartiteContextMenu();
            if (menu.Init(item, ContextMenu_ItemClick))
            {
                menu.PlacementTarget = item;
                menu.IsOpen = true;
            }
        }

        /// <summary>
        /// The callback's number is the tile's number (the partition index, or the output number
        /// from 1), its state is 1 to switch on and 0 to switch off.
        /// </summary>
        private void ContextMenu_ItemClick(MenuItem sender, PartiteContextMenuOperation oper, PartiteBaseControl item)
        {
            if (_callback == null)
            {
                return;
            }

            switch (oper)
            {
                case PartiteContextMenuOperation.GuardOn:
                    _callback(PartiteEventTyp.GuardOnOff, item.Number, 1);
                    break;
                case PartiteContextMenuOperation.GuardOff:
                    _callback(PartiteEventTyp.GuardOnOff, item.Number, 0);
                    break;
                case PartiteContextMenuOperation.OutputOn:
                    _callback(PartiteEventTyp.OutputOnOff, item.Number, 1);
                    break;
                case PartiteContextMenuOperation.OutputOff:
                    _callback(PartiteEventTyp.OutputOnOff, item.Number, 0);
                    break;
            }
        }

        /// <summary>
        /// Zones, users and outputs can go to another partition; the partition tile stays in its
        /// group. Null when the pointer is over no other group.
        /// </summary>
        private PartiteGroupControl FindDropGroup(DragEventArgs e)
        {
            if (_dragItem == null ||
                (_dragItem.Typ != PartiteTyp.Shl && _dragItem.Typ != PartiteTyp.User && _dragItem.Typ != PartiteTyp.Output))
            {
                return null;
            }

            foreach (PartiteGroupControl group in _groups)
            {
                if (group != _dragItem.ParentGroup && group.CheckDragOver(e))
                {
                    return group;
                }
            }
            return null;
        }

        private void PartiteControl_DragOver(object sender, DragEventArgs e)
        {
            PartiteGroupControl target = FindDropGroup(e);
            foreach (PartiteGroupControl group in _groups)
            {
                group.IsDragOver = (group == target);
            }

            if (_dragAdorner != null)
            {
                _dragControl.DropEnable = (target != null);
                _dragAdorner.UpdateMousePosition(e.GetPosition(this));
            }

            e.Effects = (target != null) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private void PartiteControl_Drop(object sender, DragEventArgs e)
        {
            PartiteGroupControl target = FindDropGroup(e);
            if (target != null)
            {
                MoveItem(_dragItem, target);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A zone or user belongs to one partition. An output keeps a mask of partitions, so only
        /// the source partition's bit is replaced by the target's; if the target already has the
        /// output, the tile just leaves the source group.
        /// </summary>
        private void MoveItem(PartiteBaseControl item, PartiteGroupControl target)
        {
            DeviceBlockPartite partite = Model.Config.BlockPartite;
            PartiteGroupControl source = item.ParentGroup;
            int razdelSource = source.SelfRazdel.Number;
            int razdelTarget = target.SelfRazdel.Number;
            bool isInTarget = false;

            switch (item.Typ)
            {
                case PartiteTyp.Shl:
                    partite.Shls[item.Number - 1].Razdel = (byte)razdelTarget;
                    break;
                case PartiteTyp.User:
                    partite.Keys[item.Number - 1].Razdel = (byte)razdelTarget;
                    break;
                case PartiteTyp.Output:
                    uint mask = partite.Outputs[item.Number - 1].MaskRazdel;
                    isInTarget = (mask & (1u << razdelTarget)) != 0;
                    partite.Outputs[item.Number - 1].MaskRazdel = (mask & ~(1u << razdelSource)) | (1u << razdelTarget);
                    break;
            }
            partite.IsDirty = true;

            source.Delete(item);
            if (!isInTarget)
            {
                target.Add(item);
            }
        }
    }
}
