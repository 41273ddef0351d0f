using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace SolteRex {
	public class MirevelDeviceConfig {
		#region Переменные приватные
		private ObservableCollection<DeviceBlockBase> _blocks;
		private MirevelDeviceTyp _typ;

		#endregion

		/// <summary>
		/// Список блоков текущей конфигурации
		/// </summary>
		public ObservableCollection<DeviceBlockBase> Blocks {
			// After construction through the parameterless constructor this stays null until the
			// serializer or a caller assigns it, so GetBlock and the typed properties throw until
			// then.
			get { return _blocks; }
			set { _blocks = value; }
		}
		/// <summary>
		/// Получить блок Версия
		/// </summary>
		[XmlIgnore]
		public DeviceBlockVersion BlockVersion {
			// The cast fails with InvalidCastException if the collection holds a block whose Typ
			// is Version but whose class is different.
			get { return (DeviceBlockVersion)GetBlock(DeviceBlockBaseTyp.Version); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок RS485
		/// </summary>
		[XmlIgnore]
		public DeviceBlockRs485 BlockRs485 {
			get { return (DeviceBlockRs485)GetBlock(DeviceBlockBaseTyp.Rs485); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Настройка кнопок
		/// </summary>
		[XmlIgnore]
		public DeviceBlockKeys BlockKeys {
			get { return (DeviceBlockKeys)GetBlock(DeviceBlockBaseTyp.Keys); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок RCD
		/// </summary>
		[XmlIgnore]
		public DeviceBlockRcd BlockRcd {
			get { return (DeviceBlockRcd)GetBlock(DeviceBlockBaseTyp.Rcd); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок SHLS
		/// </summary>
		[XmlIgnore]
		public DeviceBlockShls BlockShls {
			get { return (DeviceBlockShls)GetBlock(DeviceBlockBaseTyp.Shls); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок DATA
		/// </summary>
		[XmlIgnore]
		public DeviceBlockData BlockData {
			get { return (DeviceBlockData)GetBlock(DeviceBlockBaseTyp.Data); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок SMS
		/// </summary>
		[XmlIgnore]
		public DeviceBlockSms BlockSms {
			get { return (DeviceBlockSms)GetBlock(DeviceBlockBaseTyp.Sms); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок VOICE
		/// </summary>
		[XmlIgnore]
		public DeviceBlockVoice BlockVoice {
			get { return (DeviceBlockVoice)GetBlock(DeviceBlockBaseTyp.Voice); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок MI
		/// </summary>
		[XmlIgnore]
		public DeviceBlockMi BlockMi {
			get { return (DeviceBlockMi)GetBlock(DeviceBlockBaseTyp.Mi); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок STI
		/// </summary>
		[XmlIgnore]
		public DeviceBlockSti BlockSti {
			get { return (DeviceBlockSti)GetBlock(DeviceBlockBaseTyp.Sti); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок LOG
		/// </summary>
		[XmlIgnore]
		public DeviceBlockLog BlockLog {
			get { return (DeviceBlockLog)GetBlock(DeviceBlockBaseTyp.Log); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок SCHEDULES
		/// </summary>
		[XmlIgnore]
		public DeviceBlockSchedules BlockSchedules {
			get { return (DeviceBlockSchedules)GetBlock(DeviceBlockBaseTyp.Schedules); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Power
		/// </summary>
		[XmlIgnore]
		public DeviceBlockPower BlockPower {
			get { return (DeviceBlockPower)GetBlock(DeviceBlockBaseTyp.Power); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Softwdt
		/// </summary>
		[XmlIgnore]
		public DeviceBlockSoftwdt BlockSoftwdt {
			get { return (DeviceBlockSoftwdt)GetBlock(DeviceBlockBaseTyp.Softwdt); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок EGTS
		/// </summary>
		[XmlIgnore]
		public DeviceBlockEgts BlockEgts {
			get { return (DeviceBlockEgts)GetBlock(DeviceBlockBaseTyp.Egts); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Tamper
		/// </summary>
		[XmlIgnore]
		public DeviceBlockTamper BlockTamper {
			get { return (DeviceBlockTamper)GetBlock(DeviceBlockBaseTyp.Tamper); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок OUTPUTS
		/// </summary>
		[XmlIgnore]
		public DeviceBlockOutputs BlockOutputs {
			get { return (DeviceBlockOutputs)GetBlock(DeviceBlockBaseTyp.Outputs); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Users
		/// </summary>
		[XmlIgnore]
		public DeviceBlockUsers BlockUsers {
			get { return (DeviceBlockUsers)GetBlock(DeviceBlockBaseTyp.Users); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Partite
		/// </summary>
		[XmlIgnore]
		public DeviceBlockPartite BlockPartite {
			get { return (DeviceBlockPartite)GetBlock(DeviceBlockBaseTyp.Partite); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Partite2
		/// </summary>
		[XmlIgnore]
		public DeviceBlockPartite2 BlockPartite2 {
			get { return (DeviceBlockPartite2)GetBlock(DeviceBlockBaseTyp.Partite2); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Partite3
		/// </summary>
		[XmlIgnore]
		public DeviceBlockPartite3 BlockPartite3 {
			get { return (DeviceBlockPartite3)GetBlock(DeviceBlockBaseTyp.Partite3); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Relays
		/// </summary>
		[XmlIgnore]
		public DeviceBlockRelays BlockRelays {
			get { return (DeviceBlockRelays)GetBlock(DeviceBlockBaseTyp.Relays); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Relays2
		/// </summary>
		[XmlIgnore]
		public DeviceBlockRelays2 BlockRelays2 {
			get { return (DeviceBlockRelays2)GetBlock(DeviceBlockBaseTyp.Relays2); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Calibr
		/// </summary>
		[XmlIgnore]
		public DeviceBlockCalibr BlockCalibr {
			get { return (DeviceBlockCalibr)GetBlock(DeviceBlockBaseTyp.Calibr); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Dvn
		/// </summary>
		[XmlIgnore]
		public DeviceBlockDvn BlockDvn {
			get { return (DeviceBlockDvn)GetBlock(DeviceBlockBaseTyp.Dvn); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Pass
		/// </summary>
		[XmlIgnore]
		public DeviceBlockPass BlockPass {
			get { return (DeviceBlockPass)GetBlock(DeviceBlockBaseTyp.Pass); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Strings
		/// </summary>
		[XmlIgnore]
		public DeviceBlockStrings BlockStrings {
			get { return (DeviceBlockStrings)GetBlock(DeviceBlockBaseTyp.Strings); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Outputs2
		/// </summary>
		[XmlIgnore]
		public DeviceBlockOutputs2 BlockOutputs2 {
			get { return (DeviceBlockOutputs2)GetBlock(DeviceBlockBaseTyp.Outputs2); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Outputs2Remote
		/// </summary>
		[XmlIgnore]
		public DeviceBlockOutputs2Remote BlockOutputs2Remote {
			get { return (DeviceBlockOutputs2Remote)GetBlock(DeviceBlockBaseTyp.Outputs2Remote); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Dallas
		/// </summary>
		[XmlIgnore]
		public DeviceBlockDallas BlockDallas {
			get { return (DeviceBlockDallas)GetBlock(DeviceBlockBaseTyp.Dallas); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Telem
		/// </summary>
		[XmlIgnore]
		public DeviceBlockTelem BlockTelem {
			get { return (DeviceBlockTelem)GetBlock(DeviceBlockBaseTyp.Telem); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок TelemEx
		/// </summary>
		[XmlIgnore]
		public DeviceBlockTelemEx BlockTelemEx {
			get { return (DeviceBlockTelemEx)GetBlock(DeviceBlockBaseTyp.TelemEx); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Playlist
		/// </summary>
		[XmlIgnore]
		public DeviceBlockPlaylist BlockPlaylist {
			get { return (DeviceBlockPlaylist)GetBlock(DeviceBlockBaseTyp.Playlist); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Получить блок Users2
		/// </summary>
		[XmlIgnore]
		public DeviceBlockUsers2 BlockUsers2 {
			get { return (DeviceBlockUsers2)GetBlock(DeviceBlockBaseTyp.Users2); }
			set { SetBlock(value); }
		}
		/// <summary>
		/// Тип устройства
		/// </summary>
		public MirevelDeviceTyp Typ {
			get { return _typ; }
			set { _typ = value; }
		}
		/// <summary>
		/// Только для Serializer
		/// </summary>
		public MirevelDeviceConfig() {
		}

		/// <summary>
		/// Конструктор с параметром определяющим тип контроллера
		/// </summary>
		/// <param name="typ"></param>
		public MirevelDeviceConfig(MirevelDeviceTyp typ) {
			_typ = typ;// устанавливаем тип
			_blocks = new ObservableCollection<DeviceBlockBase>();
			InitBlocks(typ);
		}
		public override string ToString() {
			// The text comes from MirevelDeviceInfo for the device type, so two configurations of
			// the same model show the same string.
			string s1 = string.Format("{0}", new MirevelDeviceInfo(_typ));
			return s1;
		}

		/// <summary>
		/// Clears the collection first, so calling it again rebuilds the full default set and
		/// discards any current block data.
		/// </summary>
		private void InitBlocks(MirevelDeviceTyp typDevice) {
			_blocks.Clear();
			// перечень и порядок следования блоков в файле
			List<DeviceBlockBaseTyp> typs = MirevelDeviceModelConst.GetBaseBlocks(typDevice);
			foreach (DeviceBlockBaseTyp typ in typs) {
				CreateBlock(typDevice, typ);
			}
		}

		/// <summary>
		/// Вызывается после десериализации. 
		/// Для совместимости со старыми версиями. 
		/// Если нет нужных блоков, то блоки создаются. 
		/// </summary>
		/// <returns></returns>
		public bool CheckBlocksAfterDeserialize() {
			// возвращает True если были сделаны изменения в данных. Пока эта функция всегда возвращает False
			bool ret = false;
            // The block list depends on _typ, so Typ must already be deserialized before this
            // runs. Blocks in the file that are not in the list are kept, except for the
            // model-specific deletions below.
            List<DeviceBlockBaseTyp> bts = MirevelDeviceModelConst.GetBaseBlocks(_typ);
			foreach (DeviceBlockBaseTyp item in bts) {
                // если блок не существует(после десериализации из файла), то создаем новый стандартный
				if (GetBlock(item) == null) CreateBlock(_typ, item);
				// Runs for every Outputs block, whether it was just created or was loaded from the
				// file, so the tactic items are rebuilt after each load.
				if (item == DeviceBlockBaseTyp.Outputs) { BlockOutputs.UpdateTacticItems(); }
				if (item == DeviceBlockBaseTyp.Strings) {
                    for (int i = 0; i < 27; i++) {
						// Files saved by older versions can leave entries of Temps_5_31 null after
						// deserialization; indices 0 through 26 are replaced with empty strings so
						// later code sees no nulls. The loop assumes the array holds at least 27
						// entries, otherwise it throws.
						if (BlockStrings.Temps_5_31[i] == null) {
							BlockStrings.Temps_5_31[i] = "";
						}
					}
				}
			}
			#region Если блок не должен быть виден у этого устройства
            if (_typ == MirevelDeviceTyp.Mirag_GE_iX_01) {
					// Assumes the Outputs block exists and holds at least one output for this
					// model; otherwise this line throws.
					BlockOutputs.Outputs[0].InvertVisible = System.Windows.Visibility.Collapsed;
			}
			if (_typ == MirevelDeviceTyp.Mirag_TR_433L) {
				// Log is removed from this model even when a saved file contains it, so it is
				// neither shown nor kept.
				if (GetBlock(DeviceBlockBaseTyp.Log) != null) {
					DeleteBlock(DeviceBlockBaseTyp.Log);
				}
			}
			if (_typ == MirevelDeviceTyp.Mirag_S4) {
				if (GetBlock(DeviceBlockBaseTyp.Softwdt) != null) {
					DeleteBlock(DeviceBlockBaseTyp.Softwdt);
				}
			}
			#endregion
			// ret is never set to true, so callers always get false, even when blocks were created
			// or deleted.
			return ret;
		}
		/// <summary>
		/// Создание блока определенного типа и добавление его в коллекцию
		/// </summary>
		/// <param name="typDevice"></param>
		/// <param name="typBlock"></param>
		/// <returns></returns>
		private void CreateBlock(MirevelDeviceTyp typDevice, DeviceBlockBaseTyp typBlock) {
			DeviceBlockBase block = null;
			switch (typBlock) {
				case DeviceBlockBaseTyp.Version: block = new DeviceBlockVersion();
					break;
				case DeviceBlockBaseTyp.Rs485: block = new DeviceBlockRs485();
					break;
				case DeviceBlockBaseTyp.Keys: block = new DeviceBlockKeys();
					break;
				case DeviceBlockBaseTyp.Rcd: block = new DeviceBlockRcd();
					break;
				case DeviceBlockBaseTyp.Shls: block = new DeviceBlockShls();
					break;
				case DeviceBlockBaseTyp.Data: block = new DeviceBlockData();
					break;
				case DeviceBlockBaseTyp.Sms: block = new DeviceBlockSms();
					break;
				case DeviceBlockBaseTyp.Voice: block = new DeviceBlockVoice();
					break;
				case DeviceBlockBaseTyp.Mi: block = new DeviceBlockMi();
					break;
				case DeviceBlockBaseTyp.Sti: block = new DeviceBlockSti();
					break;
				case DeviceBlockBaseTyp.Log: block = new DeviceBlockLog();
					break;
				case DeviceBlockBaseTyp.Schedules: block = new DeviceBlockSchedules();
					break;
				case DeviceBlockBaseTyp.Power: block = new DeviceBlockPower();
					break;
				case DeviceBlockBaseTyp.Softwdt: block = new DeviceBlockSoftwdt();
					break;
				case DeviceBlockBaseTyp.Outputs: block = new DeviceBlockOutputs();
					break;
				case DeviceBlockBaseTyp.Egts: block = new DeviceBlockEgts();
					break;
				case DeviceBlockBaseTyp.Tamper: block = new DeviceBlockTamper();
					break;
				case DeviceBlockBaseTyp.Users: block = new DeviceBlockUsers();
					break;
				case DeviceBlockBaseTyp.Partite: block = new DeviceBlockPartite();
					break;
				case DeviceBlockBaseTyp.Partite2: block = new DeviceBlockPartite2();
					break;
				case DeviceBlockBaseTyp.Partite3: block = new DeviceBlockPartite3();
					break;
				case DeviceBlockBaseTyp.Relays: block = new DeviceBlockRelays();
					break;
				case DeviceBlockBaseTyp.Relays2: block = new DeviceBlockRelays2();
					break;
				case DeviceBlockBaseTyp.Calibr: block = new DeviceBlockCalibr();
					break;
				case DeviceBlockBaseTyp.Dvn: block = new DeviceBlockDvn();
					break;
				case DeviceBlockBaseTyp.Pass: block = new DeviceBlockPass();
					break;
				case DeviceBlockBaseTyp.Strings: block = new DeviceBlockStrings();
					break;
				case DeviceBlockBaseTyp.Outputs2: block = new DeviceBlockOutputs2();
					break;
				case DeviceBlockBaseTyp.Outputs2Remote: block = new DeviceBlockOutputs2Remote();
					break;
				case DeviceBlockBaseTyp.Dallas: block = new DeviceBlockDallas();
					break;
				case DeviceBlockBaseTyp.Telem: block = new DeviceBlockTelem();
					break;
				case DeviceBlockBaseTyp.TelemEx: block = new DeviceBlockTelemEx();
					break;
				case DeviceBlockBaseTyp.Playlist: block = new DeviceBlockPlaylist();
					break;
				case DeviceBlockBaseTyp.Users2: block = new DeviceBlockUsers2();
					break;
				// Any block type without a case here stops construction with an exception, so each
				// new DeviceBlockBaseTyp value needs its own case.
				default: throw new Exception("Не определен класс блока");
			}
			// Every case assigns a block and default throws, so this check always passes.
			if (block != null) {
				// The device type is set before Factory so that the default values can depend on
				// the model.
				block.SetTypDevice(typDevice);
				block.Factory();// заполняем данными
				// Blocks are appended in call order; InitBlocks relies on this to keep the order
				// of GetBaseBlocks, which is also the order written to the file.
				_blocks.Add(block);
			}
		}
		private void DeleteBlock(DeviceBlockBaseTyp typBlock) {
			DeviceBlockBase blockRemove = null;
			// находим нужный блок
			foreach (DeviceBlockBase block in _blocks) {
				// Only the first block of the given type is removed; any duplicates stay in the
				// collection.
				if (block.Typ == typBlock) {
					blockRemove = block;
					break;
				}
			}
			if (blockRemove != null) {
				_blocks.Remove(blockRemove);
			}
		}
		/// <summary>
		/// Ищем блок в коллекции блоков по типу блока
		/// </summary>
		/// <param name="typ"></param>
		/// <returns></returns>
		private DeviceBlockBase GetBlock(DeviceBlockBaseTyp typ) {
			// Linear search returning the first match; null means the block is absent, which the
			// typed properties pass on as a null result.
			foreach (DeviceBlockBase b in _blocks) {
				if (b.Typ == typ) return b;
			}
			return null;
		}
		/// <summary>
		/// Записываем блок
		/// </summary>
		/// <param name="blockBase"></param>
		/// <returns></returns>
		private bool SetBlock(DeviceBlockBase blockBase) {
			for (int i = 0; i < _blocks.Count; i++) {
				if (_blocks[i].Typ == blockBase.Typ) {
					_blocks[i] = blockBase;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Вызывается перед передачей в прибор. 
		/// </summary>
		public void Factory() {
			foreach (var block in _blocks) {
				block.Factory();
			} 
		}
	}
}
