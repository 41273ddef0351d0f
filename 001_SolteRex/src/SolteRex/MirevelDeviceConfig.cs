/*
 * Keeps the configuration of one device type as a list of blocks, each identified by its
 * DeviceBlockBaseTyp. The typed constructor asks MirevelDeviceModelConst which block types this
 * device has and creates each in that order. The typed Block* properties are XML-ignored views
 * over that list, so only Blocks and Typ are serialized. After XML loading, which uses the
 * parameterless constructor, CheckBlocksAfterDeserialize adds any block types missing from the
 * loaded list and refreshes the outputs block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System. Xml.Serialization;
using System.Windows;


namespace SolteRex 
{
	/// <summary>
	/// Конфигурационные данные конкретного типа устройства
	/// </summary>
	public class MirevelDeviceConfig
	{
		//////////////////////////////////////////////////////////////////////////////////
		#region Свойства

		private ObservableCollection<DeviceBlockBase> _blocks;
		/// <summary>
		/// Блоки из которых состоит устройство
		/// </summary>
		public ObservableCollection<DeviceBlockBase> Blocks
		{
			get { return _blocks; }
			set { _blocks = value; }
		}
		[XmlIgnore]
		public DeviceBlockVersion BlockVersion
		{
			// GetBlock returns null when no block of this type is in the list, and the cast passes
			// that null through; a block whose Typ matches but whose class differs would make the
			// cast throw InvalidCastException.
			get { return (DeviceBlockVersion)GetBlock(DeviceBlockBaseTyp.Version); }
			// SetBlock only replaces a block of the same Typ that is already in the list; if there
			// is none the value is dropped without error, and a null value throws when SetBlock
			// reads its Typ.
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockRs485 BlockRs485
		{
			get { return (DeviceBlockRs485)GetBlock( DeviceBlockBaseTyp.Rs485 ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockKeys BlockKeys
		{
			get { return (DeviceBlockKeys)GetBlock( DeviceBlockBaseTyp.Keys ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockRcd BlockRcd
		{
			get { return (DeviceBlockRcd)GetBlock( DeviceBlockBaseTyp.Rcd ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockShls BlockShls
		{
			get { return (DeviceBlockShls)GetBlock( DeviceBlockBaseTyp.Shls ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockData BlockData
		{
			get { return (DeviceBlockData)GetBlock( DeviceBlockBaseTyp.Data ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockSms BlockSms
		{
			get { return (DeviceBlockSms)GetBlock( DeviceBlockBaseTyp.Sms ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockVoice BlockVoice
		{
			get { return (DeviceBlockVoice)GetBlock( DeviceBlockBaseTyp.Voice ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockMi BlockMi
		{
			get { return (DeviceBlockMi)GetBlock( DeviceBlockBaseTyp.Mi ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockSti BlockSti
		{
			get { return (DeviceBlockSti)GetBlock( DeviceBlockBaseTyp.Sti ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockLog BlockLog
		{
			get { return (DeviceBlockLog)GetBlock( DeviceBlockBaseTyp.Log ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockSchedules BlockSchedules
		{
			get { return (DeviceBlockSchedules)GetBlock(DeviceBlockBaseTyp.Schedules); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockPower BlockPower
		{
			get { return (DeviceBlockPower)GetBlock( DeviceBlockBaseTyp.Power ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockSoftwdt BlockSoftwdt
		{
			get { return (DeviceBlockSoftwdt)GetBlock( DeviceBlockBaseTyp.Softwdt ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockEgts BlockEgts
		{
			get { return (DeviceBlockEgts)GetBlock( DeviceBlockBaseTyp.Egts ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockTamper BlockTamper
		{
			get { return (DeviceBlockTamper)GetBlock( DeviceBlockBaseTyp.Tamper ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockOutputs BlockOutputs
		{
			get { return (DeviceBlockOutputs)GetBlock( DeviceBlockBaseTyp.Outputs ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockUsers BlockUsers
		{
			get { return (DeviceBlockUsers)GetBlock( DeviceBlockBaseTyp.Users ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockPartite BlockPartite
		{
			get { return (DeviceBlockPartite)GetBlock( DeviceBlockBaseTyp.Partite ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockPartite2 BlockPartite2
		{
			get { return (DeviceBlockPartite2)GetBlock( DeviceBlockBaseTyp.Partite2 ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockRelays BlockRelays
		{
			get { return (DeviceBlockRelays)GetBlock( DeviceBlockBaseTyp.Relays ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockCalibr BlockCalibr
		{
			get { return (DeviceBlockCalibr)GetBlock( DeviceBlockBaseTyp.Calibr ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockDvn BlockDvn
		{
			get { return (DeviceBlockDvn)GetBlock( DeviceBlockBaseTyp.Dvn ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockPass BlockPass
		{
			get { return (DeviceBlockPass)GetBlock( DeviceBlockBaseTyp.Pass ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockStrings BlockStrings
		{
			get { return (DeviceBlockStrings)GetBlock( DeviceBlockBaseTyp.Strings ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockDallas BlockDallas
		{
			get { return (DeviceBlockDallas)GetBlock( DeviceBlockBaseTyp.Dallas ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockTelem BlockTelem
		{
			get { return (DeviceBlockTelem)GetBlock( DeviceBlockBaseTyp.Telem ); }
			set { SetBlock(value); }
		}
		[XmlIgnore]
		public DeviceBlockPlaylist BlockPlaylist
		{
			get { return (DeviceBlockPlaylist)GetBlock( DeviceBlockBaseTyp.Playlist ); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Тип устройства для которого загружена конфигурация
		/// </summary>
		public MirevelDeviceTyp Typ
		{
			get { return _typ; }
			set { _typ = value; }
		}
		#endregion Свойства
		//////////////////////////////////////////////////////////////////////////////////		
		#region Инит
		public MirevelDeviceConfig()
		{
		}
		/// <summary>
		/// Unlike the parameterless constructor, which leaves _blocks null, this one builds the
		/// full block list for the given device type.
		/// </summary>
		public MirevelDeviceConfig( MirevelDeviceTyp typ)
		{
			_typ = typ;
			_blocks = new ObservableCollection<DeviceBlockBase>();
			InitBlocks( typ ); 
		}	
		public override string ToString()
		{
			// Shows the device type through MirevelDeviceInfo rather than the block contents.
			string s = string.Format("{0}",new MirevelDeviceInfo(_typ));
			return s;
		}
		#endregion Инит
		//////////////////////////////////////////////////////////////////////////////////
		#region Методы
		/// <summary>
		/// Заполняет список блоков
		/// </summary>
		private void InitBlocks( MirevelDeviceTyp typDevice )
		{
			// Clearing first means the list holds exactly the blocks returned by GetBaseBlocks, in
			// that order.
			_blocks.Clear();
			List<DeviceBlockBaseTyp> items = MirevelDeviceModelConst.GetBaseBlocks( typDevice );
			foreach ( DeviceBlockBaseTyp typBlock in items )
			{
				CreateBlock(typDevice, typBlock);
			}
		}
		/// <summary>
		/// Repairs a deserialized configuration against the current block list for _typ: each
		/// listed type with no block gets a new factory-reset one, while blocks already present
		/// keep their loaded values. Blocks of types not in the list are left as they are.
		/// </summary>
		public bool CheckBlocksAfterDeserialize()
		{
			bool ok = false;
			List<DeviceBlockBaseTyp> blockTyps = MirevelDeviceModelConst.GetBaseBlocks( _typ );
			foreach ( DeviceBlockBaseTyp typBlock in blockTyps )
			{
				// Проверка отсутствия блоков
				if ( GetBlock(typBlock) == null)
				{
					CreateBlock(_typ, typBlock);
				}
				// UpdateTacticItems runs for the outputs block whether it was just created or came
				// from the loaded data.
				if ( typBlock == DeviceBlockBaseTyp.Outputs)
				{
					BlockOutputs.UpdateTacticItems();	
				}
			}
			// Доп блоки настройки
			// GE-iX и Mirage-X не содержат 2 выход и у них нельзя настраивать инверсию
			if (_typ == MirevelDeviceTyp.Mirag_GE_iX_01 )
			{
				// Runs after the loop, once the outputs block exists if this device type's base
				// list contains one; only the first output's invert control is collapsed.
				BlockOutputs.Outputs[0].InvertVisible = Visibility.Collapsed;
			}
			return ok;
		}
		/// <summary>
		/// Maps a block type to its class; a type with no case throws, so a new DeviceBlockBaseTyp
		/// value needs a case here before any device lists it.
		/// </summary>
		private void CreateBlock(MirevelDeviceTyp typDevice, DeviceBlockBaseTyp typBlock)
		{
			DeviceBlockBase block = null;
			switch (typBlock)
			{
				case DeviceBlockBaseTyp.Version:
					block = new DeviceBlockVersion();
					break;
				case DeviceBlockBaseTyp.Rs485:
					block = new DeviceBlockRs485();
					break;
				case DeviceBlockBaseTyp.Keys:
					block = new DeviceBlockKeys();
					break;
				case DeviceBlockBaseTyp.Rcd:
					block = new DeviceBlockRcd();
					break;
				case DeviceBlockBaseTyp.Shls:
					block = new DeviceBlockShls();
					break;
				case DeviceBlockBaseTyp.Data:
					block = new DeviceBlockData();
					break;
				case DeviceBlockBaseTyp.Sms:
					block = new DeviceBlockSms();
					break;
				case DeviceBlockBaseTyp.Voice:
					block = new DeviceBlockVoice();
					break;
				case DeviceBlockBaseTyp.Mi:
					block = new DeviceBlockMi();
					break;
				case DeviceBlockBaseTyp.Sti:
					block = new DeviceBlockSti();
					break;
				case DeviceBlockBaseTyp.Log:
					block = new DeviceBlockLog();
					break;
				case DeviceBlockBaseTyp.Schedules:
					block = new DeviceBlockSchedules();
					break;
				case DeviceBlockBaseTyp.Power:
					block = new DeviceBlockPower();
					break;
				case DeviceBlockBaseTyp.Softwdt:
					block = new DeviceBlockSoftwdt();
					break;
				case DeviceBlockBaseTyp.Outputs:
					block = new DeviceBlockOutputs();
					break;
				case DeviceBlockBaseTyp.Egts:
					block = new DeviceBlockEgts();
					break;
				case DeviceBlockBaseTyp.Tamper:
					block = new DeviceBlockTamper();
					break;
				case DeviceBlockBaseTyp.Users:
					block = new DeviceBlockUsers();
					break;
				case DeviceBlockBaseTyp.Partite:
					block = new DeviceBlockPartite();
					break;
				case DeviceBlockBaseTyp.Partite2:
					block = new DeviceBlockPartite2();
					break;
				case DeviceBlockBaseTyp.Relays:
					block = new DeviceBlockRelays();
					break;
				case DeviceBlockBaseTyp.Calibr:
					block = new DeviceBlockCalibr();
					break;
				case DeviceBlockBaseTyp.Dvn:
					block = new DeviceBlockDvn();
					break;
				case DeviceBlockBaseTyp.Pass:
					block = new DeviceBlockPass();
					break;
				case DeviceBlockBaseTyp.Strings:
					block = new DeviceBlockStrings();
					break;
				case DeviceBlockBaseTyp.Dallas:
					block = new DeviceBlockDallas();
					break;
				case DeviceBlockBaseTyp.Telem:
					block = new DeviceBlockTelem();
					break;
				case DeviceBlockBaseTyp.Playlist:
					block = new DeviceBlockPlaylist();
					break;
				default:
					throw new Exception("Не определен класс блока");
			}
			if (block != null)
			{
				// The device type is set before Factory runs, and the block joins the list only
				// after both steps.
				block.SetTypDevice(typDevice);
				block.Factory();
				_blocks.Add(block);
			}
		}


		/// <summary>
		/// Removes only the first block of the given type; any further blocks of that type stay.
		/// </summary>
		private void DeleteBlock(DeviceBlockBaseTyp typBlock)
		{
			DeviceBlockBase blockForDelete = null;
			foreach (DeviceBlockBase block in _blocks)
			{
				if (block.Typ == typBlock)
				{
					blockForDelete = block;
					break;
				}
			}
			if (blockForDelete != null)
			{
				_blocks.Remove(blockForDelete);
			}
		}
		/// <summary>
		/// Linear search returning the first match, so if the list ever held two blocks of one
		/// type, the typed properties would see only the earlier one.
		/// </summary>
		private DeviceBlockBase GetBlock(DeviceBlockBaseTyp typ)
		{
			foreach (DeviceBlockBase block in _blocks)
			{
				if (block.Typ == typ)
				{
					return block;
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces by index, so the block keeps its position in Blocks; returns false and adds
		/// nothing when no block of that type exists.
		/// </summary>
		private bool SetBlock(DeviceBlockBase blockBase)
		{
			for (int i = 0; i < _blocks.Count; i++ )
			{
				if (_blocks[i].Typ == blockBase.Typ)
				{
					_blocks[i] = blockBase;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Resets every block currently in the list, including ones kept from loaded data, but does
		/// not add missing block types.
		/// </summary>
		public void Factory()
		{
			// Сброс блоков к заводским настройкам
			foreach (DeviceBlockBase block in _blocks)
			{
				block.Factory();
			}
		}
		#endregion Методы

		private MirevelDeviceTyp _typ;
	}
}
