using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.IO;

namespace SolteRex
{
    // 
    // Класс - глобальный диспетчер устройств
    //
    public class MirevelDeviceManager : ModuleNotifyBase
    {
        //данные
        private SortableObservableCollection<MirevelDeviceModel> _models;        //коллекция-список моделей
        private ObservableCollection<MirevelDeviceModel> _modelsHasTasks;        //коллекция-список моделей у которых активны задачи
        private ObservableCollection<MirevelDeviceModel> _modelsMultiSti;        //коллекция-список моделей с несколькими модулями СТИ-В на 1 ПСН-2
        private ObservableCollection<MirevelDeviceNotInList> _connectNotInListPcn,    //коллекция-список подключений к ПСН-2 для устройств, которых нет в коллекции-списке
                                                           _connectNotInListUsb;    //коллекция-список подключений через USB для устройств, которых нет в коллекции-списке

        //для оконного интерфейса
        private MirevelDeviceModel _current;                                     //выбранная модель устройства

        //для фоновых задач
        private MirevelDeviceModel _currentTasksModel;                           //ссылка на текущее устройство задачи
        private MirevelDeviceModel _currentMultiSti;                             //выбранная модель с несколькими СТИ
        private uint _currentTasksSerial;                                      //SN текущего устройства задачи - для продолжения обхода со стоп-точки

        //последние параметры диалога CommandResponseWindow открытого из SingleDeviceBox.Communicate_Click
        private string _connectTypStr;                                //последний параметр _connectTyp
        private string _rs232Port;                                    //последний параметр _rs232Port
        private string _rs232Baudrate;                                       //последний параметр _rs232Baudrate
        private string _modemPort;                                    //последний параметр _modemPort
        private string _modemBaudrate;                       //последний параметр _modemBaudrate
        private string _modemInitString;                          //последний параметр _modemInitString
        private string _tcpAddress;                                   //последний параметр _tcpAddress
        private string _tcpPort;                                      //последний параметр _tcpPort
        private bool _isPcnConnected;                                     //последний параметр _isPcnConnected

//диалоги задач
        private WindowWriteSbin _windowTaskFirmwareUpd;                       //диалог конфигурирования для записи ПО для ФУЗЗ
        private WindowWriteReadBase _windowTaskWriteReadBase;                 //диалог конфигурирования для групповой записи и чтения
        private WindowReadJournal _windowTaskReadJournal;                     //диалог конфигурирования для чтения журнала


        //доступ к приватным
        public SortableObservableCollection<MirevelDeviceModel> Models
        {
            get { return _models; }
            set { _models = value; }
        }

        // Choosed model
        public MirevelDeviceModel Current
        {
            get { return _current; }
            set
            {
                // Reassigning the same model does nothing, so it raises no change notification and
                // makes no save.
                if (_current != value)
                {
                    MirevelDeviceModel prevModel = _current;
                    _current = value;
                    OnPropertyChanged("Current");
                    //для условия необходимости сохранения используется !IsDeviceDeleted
                    if (prevModel != null && !prevModel.IsDeviceDeleted)        //Save if it exist in List
                        prevModel.Save();
                }
            }
        }

        //выбранная модель в оконном интерфейсе
        public MirevelDeviceModel CurrentMultiSti
        {
            get { return _currentMultiSti; }
            set
            {
                // This is a plain assignment with no change notification. Bindings do not see it
                // change unless something else refreshes them.
                _currentMultiSti = value;
            }
        }

        //список моделей с несколькими СТИ
        public ObservableCollection<MirevelDeviceModel> ModelsMultiSti
        {
            get { return _modelsMultiSti; }
            set { _modelsMultiSti = value; }
        }

        //список подключений, для которых нет устройства в списке устройств
        public ObservableCollection<MirevelDeviceNotInList> ConnectNotInListPcn
        {
            get { return _connectNotInListPcn; }
        }

        //список подключений, для которых нет устройства в списке устройств
        public ObservableCollection<MirevelDeviceNotInList> ConnectNotInListUsb
        {
            get { return _connectNotInListUsb; }
        }

        //необходимость прверки ПСН-2
        public bool IsPcnConnected
        {
            get { return _isPcnConnected; }
        }

        /// <summary>
        /// This flag is only stored here. The background pass is driven from outside by calling
        /// DoTasksState and DoTasksTick.
        /// </summary>
        public bool IsTasksRunning  { set; get; }         //если запущен фоновый обход устройств по задачам
        public bool IsRunFromAdministrator { get; set; }  //запуск от Администратора - нужен для чтения интерфейсов сервисом АСЦСМОС


        //конструктор
        public MirevelDeviceManager()
        {
            //устанавливаем
            _current = null;
            _currentMultiSti = null;
            _models = new SortableObservableCollection<MirevelDeviceModel>();
            _modelsHasTasks = new ObservableCollection<MirevelDeviceModel>();
            _modelsMultiSti = new ObservableCollection<MirevelDeviceModel>();
            _connectNotInListPcn = new ObservableCollection<MirevelDeviceNotInList>();
            _connectNotInListUsb = new ObservableCollection<MirevelDeviceNotInList>();
            _connectTypStr = "";
            _rs232Port = "";
            _rs232Baudrate = "";
            _modemPort = "";
            _modemBaudrate = "";
            _modemInitString = "";
            _tcpAddress = "";
            _tcpPort = "";
            _isPcnConnected = false;
            IsTasksRunning = false;
            IsRunFromAdministrator = false;
            _currentTasksModel = null;

        //для фоновой задачи
            _currentTasksSerial = 0;                        //SN текущего устройства задачи - для продолжения обхода со стоп-точки

        //диалоги задач
            _windowTaskFirmwareUpd = null;                       //диалог конфигурирования для записи ПО для ФУЗЗ
            _windowTaskWriteReadBase = null;                //диалог конфигурирования для групповой записи и чтения
            _windowTaskReadJournal = null;                  //диалог конфигурирования для чтения журнала
       }

        // обновление списка с подключением для не загруженных устройств дл формирования отображения в DeviceNotInList
        public void UpdateAttached(MirevelDeviceModel model)
        {
            //ищем подключения для данного устройства среди устройств со СТИ-В без подключения ПСН-2, т.к. список статичен то просто бежим по списку
            foreach (MirevelDeviceNotInList pcsPsn in _connectNotInListPcn)
                if (pcsPsn.Serial == model.Serial)
                {
                    model.AttachedConnectPcn = pcsPsn.Connect;
                    model.OnlinePcn = pcsPsn.Online;
                    _connectNotInListPcn.Remove(pcsPsn);
                    // This break is required because the matching entry was removed from the
                    // collection being enumerated. Moving on to the next element would make the
                    // enumerator throw.
                    break;
                }

            //ищем подключения для данного устройства среди устройств ФУЗЗ без подключения ПСН-2, т.к. список статичен то просто бежим по списку
            foreach (MirevelDeviceNotInList pcsUsb in _connectNotInListUsb)
                if (pcsUsb.Serial == model.Serial)
                {
                    model.AttachedConnectUsb = pcsUsb.Connect;
                    model.OnlineUsb = pcsUsb.Online;
                    _connectNotInListUsb.Remove(pcsUsb);
                    // The same applies here: the break keeps the foreach from continuing over the
                    // changed collection.
                    break;
                }
        }

        /// <summary>
        /// обновление параметров подключения во всех устройствах используя параметры последнего запрошенного подключения
        /// </summary>
        //определение схемы подключения
        public void UpdateConnectTyp()
        {
            UpdateConnectTyp(_connectTypStr, _rs232Port, _rs232Baudrate, _modemPort, _modemBaudrate, _modemInitString, _tcpAddress, _tcpPort);
        }

        //устанавливает последние параметры запроса подключения во всех устройствах используя полученные параметры
        public void UpdateConnectTyp(string connectTypStr, string rs232Port, string rs232Baudrate, string modemPort, string modemBaudrate, string modemInitString, string tcpAddress, string tcpPort)
        {
            _connectTypStr = connectTypStr;       //последний параметр _connectTyp
            _rs232Port = rs232Port;                 //последний параметр _rs232Port
            _rs232Baudrate = rs232Baudrate;            //последний параметр _rs232Baudrate
            _modemPort = modemPort;                 //последний параметр _modemPort
            _modemBaudrate = modemBaudrate;     //последний параметр _modemBaudrate
            _modemInitString = modemInitString;    //последний параметр _modemInitString
            _tcpAddress = tcpAddress;                //последний параметр _tcpAddress
            _tcpPort = tcpPort;                      //последний параметр _tcpPort

            // The type text is matched against the ToText form of each enum value. Text that
            // matches none of them leaves the type as Unknow.
            DeviceConnectTyp connectTyp = DeviceConnectTyp.Unknow;
            if (connectTypStr == DeviceConnectTyp.Pcn.ToText())
                connectTyp = DeviceConnectTyp.Pcn;
            else if (connectTypStr == DeviceConnectTyp.Usb.ToText())
                connectTyp = DeviceConnectTyp.Usb;
            else if (connectTypStr == DeviceConnectTyp.UsbPcn.ToText())
                connectTyp = DeviceConnectTyp.UsbPcn;
            else if (connectTypStr == DeviceConnectTyp.Tcp.ToText())
                connectTyp = DeviceConnectTyp.Tcp;
            else if (connectTypStr == DeviceConnectTyp.Com.ToText())
                connectTyp = DeviceConnectTyp.Com;
            else if (connectTypStr == DeviceConnectTyp.Modem.ToText())
                connectTyp = DeviceConnectTyp.Modem;
            else if (connectTypStr == DeviceConnectTyp.Pc1.ToText())
                connectTyp = DeviceConnectTyp.Pc1;
            else if (connectTypStr == DeviceConnectTyp.VPort.ToText())
                connectTyp = DeviceConnectTyp.VPort;
            else if (connectTypStr == DeviceConnectTyp.ASC.ToText())
                connectTyp = DeviceConnectTyp.ASC;

            // If the type is Unknow, no model is changed. Every model, and every device nested in
            // each model, keeps its previous settings.
            if (connectTyp != DeviceConnectTyp.Unknow)
                foreach (MirevelDeviceModel modelHead in _models) //Ищем моель СТИ
                {
                    // All models get the same connection type. DoTasksTick relies on this when it
                    // reads the type from the first device that has tasks and uses it for all of
                    // them.
                    modelHead.ConnectTyp = connectTyp;
                    modelHead.Rs232Port = rs232Port;
                    modelHead.Rs232Baudrate = rs232Baudrate;
                    modelHead.ModemPort = modemPort;
                    modelHead.ModemBaudrate = modemBaudrate;
                    modelHead.ModemInitString = modemInitString;
                    modelHead.TcpAddress = tcpAddress;
                    modelHead.TcpPort = tcpPort;

                    // Devices nested inside a model carry their own copy of the settings, so they
                    // must be updated as well as the head model.
                    foreach (MirevelDeviceModel modelRele in modelHead.Devices)  //Не забываем про устройства в СТИ
                    {
                        modelRele.ConnectTyp = connectTyp;
                        modelRele.Rs232Port = rs232Port;
                        modelRele.Rs232Baudrate = rs232Baudrate;
                        modelRele.ModemPort = modemPort;
                        modelRele.ModemBaudrate = modemBaudrate;
                        modelRele.ModemInitString = modemInitString;
                        modelRele.TcpAddress = tcpAddress;
                        modelRele.TcpPort = tcpPort;
                    }
                }
        }


        /// <summary>
        /// обновление параметров признака подключения ПСН-2 во всех устройствах используя параметры последнего запрошенного подключения ПСН-2
        /// </summary>
        //определение ПСН-2 подключения
        public void UpdatePcnConnected()
        {
            UpdatePcnConnected(_isPcnConnected);
        }

        //устанавливает последние параметры запроса подключения ПСН-2 во всех устройствах используя полученные параметры
        public void UpdatePcnConnected(bool isPcnConnected)
        {
            _isPcnConnected = isPcnConnected;
            foreach (MirevelDeviceModel modelHead in _models) //Id STI
            {
                modelHead.IsPcnConnected = isPcnConnected;
                foreach (MirevelDeviceModel modelRele in modelHead.Devices)
                {
                    modelRele.IsPcnConnected = isPcnConnected;
                }
            }
        }

        /// <summary>
        /// Загрузка всех сконфигурированных устройств из каталога devices
        /// </summary>
        /// <returns>Возвращает истину, если ошибок не было</returns>
        public bool LoadAll(uint snOnlyOne = 0)
        {
            bool ret = true;                                                //истина, так как ошибок при старте не должно быть
            // The collection is cleared even when the folder does not exist. In that case the
            // result is an empty list.
            _models.Clear();
            string dirName = SLibX.DirName + "\\devices";
            if (Directory.Exists(dirName))
            {
                    string[] fileNames = Directory.GetFiles(dirName, "*.xml");
                    int cfgDiff = 0;
                    string messageAboutDifferentCfg = "";
                    foreach (string s in fileNames)
                    {
                        if (snOnlyOne != 0)
                        {
                            // When filtering, the file name must be the serial written in its
                            // plain decimal form. For example, "1234.xml" matches 1234, while
                            // "01234.xml" and "0.xml" are skipped.
                            string num = Path.GetFileNameWithoutExtension(s);
                            if (num == null || num.Length <=0)
                                continue;

                            uint sn = 0;
                            if (!uint.TryParse(num, out sn))
                                continue;

                            // This comparison with ToString rejects names that parse to a number
                            // but are not its canonical text, such as a name with leading zeros.
                            if (sn == 0 || sn.ToString() != num)
                                continue;

                            if (snOnlyOne != sn)
                                continue;
                        }

                        //иначе происходит дублирование, потому что контроллер сохраняется при создании модели
                        var tp = (MirevelDeviceModel)Xmler.LoadSerialize(s, typeof (MirevelDeviceModel));
                        if (tp != null)
                        {
                            // The counter is incremented when ProcessAfterDeserialize returns
                            // true.
                            if (tp.ProcessAfterDeserialize())
                                cfgDiff++;

                            // A file that fails to deserialize is reported and skipped. The other
                            // files still load.
                            _models.Add(tp);
                        }
                        else
                        {
                            MessageBox.Show("Ошибка загрузки файла конфигурации устройства\n" + s +
                                                            "\nВероятная причина - один или несколько параметров имеют неизвестные для данной версии приложения значения\n" +
                                                            "1. Проверьте что вы используете максимально новую версию приложения.\n" +
                                                            "2. Если проблема осталась, создайте устройство заново, затем прочитайте конфигурацию с устройства",
                                                            "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        // Once the requested serial has been handled, whether it loaded or failed,
                        // no more files are examined.
                        if (snOnlyOne != 0)
                        {
                            break;
                        }
                    }
                    // The list is kept in ascending serial order. The background pass walks the
                    // devices in this order, round robin.
                    _models.Sort(x => x.Serial, ListSortDirection.Ascending);
                    if (messageAboutDifferentCfg != "")
                        MessageBox.Show(messageAboutDifferentCfg, "Обнаружена несовместимая конфигурация", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return ret;
        }
        /// <summary>
        /// save current device
        /// </summary>
        public void Save()
        {
            // If nothing is selected, no save is made.
            if (_current != null)
            {
                _current.Save();
            }
        }


        /// <summary>
        /// search device by serial number. 
        /// </summary>
        /// <param name="serial">id to search</param>
        /// <returns>device model or null if device with serial isn't found</returns>
        public MirevelDeviceModel Search(uint serial)
        {
            foreach (MirevelDeviceModel i in _models)
            {
                if (i.Serial == serial)
                    return i;
            }
            return null;
        }

        /// <summary>
        /// add device
        /// </summary>
        /// <param name="typ">type of new device</param>
        /// <param name="serial">serial number of new device</param>
        /// <param name="save">really save device config</param>
        /// <param name="showWarning">show warning messagebox if device with such serial number is found or not</param>
        /// <returns>new created model or null (if device with same sn is found or it was last device and it mustn't be deleted</returns>
        public MirevelDeviceModel Add(MirevelDeviceTyp typ, uint serial, bool save, bool showWarning)
        {
            //create
            var newModel = new MirevelDeviceModel(typ, serial);
            //initialize
            newModel.TreeStructure = new DeviceTreeStructure();
            newModel.ReleGroup = new DeviceReleGroup();
            // A model of this type is created with two modules already in place, at addresses 129
            // and 130.
            if (typ == MirevelDeviceTyp.Sti1_1000)
            {
                newModel.AddOrReplaceModule(MirevelDeviceTyp.Hai425_5N, 129);
                newModel.AddOrReplaceModule(MirevelDeviceTyp.Hai425_5N, 130);
            }
            return Add(newModel, save, showWarning);
        }

        /// <summary>
        /// add device
        /// </summary>
        /// <param name="model">device model</param>
        /// <param name="save">really save device config</param>
        /// <param name="showWarning">show warning messagebox if device with such serial number if found or not</param>
        /// <returns>new created model or null (if device with same sn is found or it was last device and it mustn't be deleted</returns>
        public MirevelDeviceModel Add(MirevelDeviceModel model, bool save, bool showWarning)
        {
//устанавливаем инициализирующие флаги
            model.ModelWasNeverRead = true;
            model.SetRs485();
            model.SetPartite2();

//проверяем создавать ли если такой же sn
            if (Search(model.Serial) != null)
            {
                if (showWarning)
                    WindowMessageBox.ShowWarning(Application.Current.FindResource("hub") + " SN " +
                                                 model.Serial + " уже существует");
                return null;
            }

            // This runs before the model is added, so any connection left behind by an earlier
            // deleted device with this serial is restored to the new model.
            UpdateAttached(model); // фиксация опадает в модель
            _models.Add(model);
            // The list is sorted again so that it stays in ascending serial order.
            _models.Sort(x => x.Serial, ListSortDirection.Ascending);

            if (model != null)
            {
                // сохранить
                if (save)
                    model.Save();

                //обновить статусы ПСН-2 подключения
                UpdateConnectTyp();
                UpdatePcnConnected();
            }
            return model;
        }

        /// <summary>
        /// delete device
        /// </summary>
        /// <param name="serial">device serial number</param>
        /// <returns>is deleted or not(if device with such serial number isn't existed)</returns>
        public bool Delete(uint serial)
        {
            //search
            MirevelDeviceModel tempModel = Search(serial);

            //delete
            if (tempModel != null)
            {
                _models.Remove(tempModel);
                // The file is deleted together with the list entry, so the device does not come
                // back on the next LoadAll.
                Files.DeleteFile(tempModel.GetDeviceFileName());

                //ставим признак удалённости не сбрасывая подключений
                tempModel.IsDeviceDeleted = true;

                //регистрируем подключения, о сбросе ПСН-2 подключения
                if (tempModel.AttachedConnectPcn != null)
                {
                    _connectNotInListPcn.Add(new MirevelDeviceNotInList(tempModel.AttachedConnectPcn, tempModel.Serial, tempModel.OnlinePcn));
                    tempModel.AttachedConnectPcn = null;
                }

                if (tempModel.AttachedConnectUsb != null)
                {
                    _connectNotInListUsb.Add(new MirevelDeviceNotInList(tempModel.AttachedConnectUsb, tempModel.Serial, tempModel.OnlineUsb));
                    tempModel.AttachedConnectUsb = null;
                }

                return true;
            }
            return false;
        }


        /// <summary>
        /// формирует статистику по задачам в текущий момент по всей коллекции устройств и формирует список устройств с активными задачами
        /// </summary>
        /// <param name="countControllers">количество устройств с задачами</param>
        /// <param name="countTasks">количество задач всех устройств</param>
        /// <param name="countDone">количество выполненных задач устройств</param>
        /// <param name="countErrors">количество задач устройств с ошибками</param>
        public void DoTasksState(ref int countControllers, ref int countTasks, ref int countDone, ref int countErrors)
        {
            //обнуляем статистику
            countControllers = 0;
            countTasks = 0;
            countDone = 0;
            countErrors = 0;
            _modelsHasTasks.Clear();                                       //перезапускаем общий список устройств с активными задачами

            //обходим устройства
            foreach (MirevelDeviceModel devModel in _models)
            {
                bool hasTask = false;                                   //по умолчанию устройство не имеет активных задач
                foreach (MirevelDeviceTask devTask in devModel.TaskCollOrdered)   //обходим задачи
                {
                    // A device counts as having tasks only if at least one of its tasks is
                    // enabled.
                    if (devTask.TaskIsEnabled)
                    {
                        countTasks++;                                       //количество активных задач
                        hasTask = true;                                     //есть активная задача
                    }
                    // Done and error counts include every task, whether or not it is enabled.
                    // TaskError equal to 1 means success, and any negative value means an error.
                    if (devTask.TaskError == 1)
                    {
                        countDone++;                                        //количество выполненных активных задач
                    }
                    else if (devTask.TaskError < 0)
                    {
                        countErrors++;                                      //количество активных задач с ошибками
                    }
                }
                if (hasTask)
                {
                    // Devices are taken in the order of the list, so this collection is also in
                    // ascending serial order.
                    _modelsHasTasks.Add(devModel);                  //заносим устройство в список устройств с активными задачами если было хотябы 1 активная задача
                }
            }
            countControllers = _modelsHasTasks.Count;                           //количество устройств с активными задачами
        }


        /// <summary>
        /// останов задачи
        /// устанавливает дефолтное значение идентификатора объекта для задача - очевидно что устройство закрывается пользователем вручную и ID задач сбрасываются так же вручную
        /// </summary>
        public void DoTasksStop()
        {
            //диалог конфигурирования для записи ПО для ФУЗЗ
            if (_windowTaskFirmwareUpd != null)
            {
                if (_windowTaskFirmwareUpd.ThreadBase != null)
                {
                    _windowTaskFirmwareUpd.StopThread();
                }
                _windowTaskFirmwareUpd = null;
            }

            //диалог конфигурирования для групповой записи и чтения
            if (_windowTaskWriteReadBase != null)
            {
                if (_windowTaskWriteReadBase.ThreadBase != null)
                {
                    _windowTaskWriteReadBase.StopThread();
                }
                _windowTaskWriteReadBase = null;
            }

            //диалог конфигурирования для чтения журнала
            if (_windowTaskReadJournal != null)
            {
                if (_windowTaskReadJournal.ThreadBase != null)
                {
                    _windowTaskReadJournal.StopThread();
                }
                _windowTaskReadJournal = null;
            }

            if (_currentTasksModel != null)                                //если текущее устройство есть - то задачу на него устанавливаем если это так
            {
                // Only one task per device is active at a time, so the loop stops at the first one
                // with a non-zero state.
                foreach (MirevelDeviceTask tsk in _currentTasksModel.TaskCollOrdered)
                    if (tsk.TaskActiveState != 0)
                    {
                        tsk.TaskStatus = "Прервано пользователем";             //остановка
                        tsk.TaskActiveState = 0;                               //снимаем признак активной задачи
                        tsk.TaskTimestamp = Time.NowToStr();                   //фиксация окончания задачи
                        tsk.TaskError = -2;                                    //ошибка - задача остановлена нажатием STOP
                        break;
                    }
            }

            // The stored serial is kept, so the next pass resumes after this device instead of
            // starting again from the beginning.
            _currentTasksModel = null;                                     //очевидно что устройство будет явно закрыто и идентификатор устройства задачи сбрасывается
            _modelsHasTasks.Clear();                                        //перезапускаем общий список устройств с активными задачами
        }

        /// <summary>
        ///  такт задачи
        /// </summary>
        public MirevelDeviceModel DoTasksTick()
        {
            MirevelDeviceModel model = null;
            if (_currentTasksModel == null)                                //идентификатор устройства для задачи не определён
            {
                if (_modelsHasTasks.Count > 0)                                  //список устройств не пуст - следовательно в системе есть хотябы одно устройство для обкатки
                {
                    // The connection type of the first device decides how devices are selected.
                    // UpdateConnectTyp gives every model the same type.
                    if (_modelsHasTasks[0].ConnectTyp == DeviceConnectTyp.Usb) //поиск устройств для выполнения задачи с учётом использования Usb
                    {
                        // First pass: pick the first online device whose serial is greater than
                        // the last one served. For example, with serials 10, 20 and 30 and a last
                        // serial of 20, the next device is 30.
                        foreach (MirevelDeviceModel curDevModel in _modelsHasTasks) //проход внутрь ObservebleCollection - устройства с задачами
                            if ((_currentTasksSerial < curDevModel.Serial) &&
                                (curDevModel.OnlineUsb == MirevelOnline.Usb))   //поиск от текущего, так как может получиться зацикленный проход и устройство при этом не будет определено 
                            {
                                _currentTasksModel = curDevModel;
                                break;
                            }

                        // Second pass, which wraps around: if nothing is found above the last
                        // serial, take the lowest online device at or below it. With 10, 20 and 30
                        // and a last serial of 30, this gives 10.
                        if (_currentTasksModel ==
                            null) //если подходящих устройств не нашлось  - пробуем снова но с 0 - это сделано на случай если при фоновом опросе необходимо было остановиться из-за не очевидны ситуаций
                            foreach (MirevelDeviceModel curDevModel in _modelsHasTasks)
                                if ((_currentTasksSerial >= curDevModel.Serial) && (curDevModel.OnlineUsb == MirevelOnline.Usb))
                                {
                                    _currentTasksModel = curDevModel;
                                    break;
                                }
                    }
                    else if ((_modelsHasTasks[0].ConnectTyp == DeviceConnectTyp.Pcn) ||
                             (_modelsHasTasks[0].ConnectTyp == DeviceConnectTyp.UsbPcn)) //поиск устройств для выполнения задачи с учётом использования ПСН-2
                    {
                        // The same round robin is used here, but a device must be online through
                        // the PCN instead of over USB.
                        foreach (MirevelDeviceModel curDevModel in _modelsHasTasks)       //проход внутрь ObservebleCollection - устройства с задачами
                            if ((_currentTasksSerial < curDevModel.Serial) && (curDevModel.OnlinePcn == MirevelOnline.Online))  //поиск от текущего, так как может получиться зацикленный проход и устройство при этом не будет определено 
                            {
                                _currentTasksModel = curDevModel;
                                break;
                            }

                        // The same wrap-around is used as for USB.
                        if (_currentTasksModel == null) //если подходящих устройств не нашлось  - пробуем снова но с 0 - это сделано на случай если при фоновом опросе необходимо было остановиться из-за не очевидны ситуаций
                            foreach (MirevelDeviceModel curDevModel in _modelsHasTasks)
                                if ((_currentTasksSerial >= curDevModel.Serial) && (curDevModel.OnlinePcn == MirevelOnline.Online))
                                {
                                    _currentTasksModel = curDevModel;
                                    break;
                                }
                    }
                    else
                    {
                        //устанавливаем 1-е попавшееся устройство
                        _currentTasksModel = _modelsHasTasks[0];

                        //поиск устройств для выполнения задачи БЕЗ учтёта использования Usb или ПСН-2
                        foreach (MirevelDeviceModel curDevModel in _modelsHasTasks)       //проход внутрь ObservebleCollection - устройства с задачами
                            if (_currentTasksSerial < curDevModel.Serial)     //поиск от текущего, так как может получиться зацикленный проход и устройство при этом не будет определено 
                            {
                                _currentTasksModel = curDevModel;
                                break;
                            }


                        if (_currentTasksModel == null) //если подходящих устройств не нашлось  - пробуем снова но с 0 - это сделано на случай если при фоновом опросе необходимо было остановиться из-за не очевидны ситуаций
                            foreach (MirevelDeviceModel curDevModel in _modelsHasTasks)
                                if (_currentTasksSerial >= curDevModel.Serial)
                                {
                                    _currentTasksModel = curDevModel;
                                    break;
                                }
                    }
                }
            }

            if (_currentTasksModel != null)                                       //если устройство найдено - ставим уникальный идентификатор
            {
                // Records the serial of the chosen device as the point to resume from next time.
                _currentTasksSerial = _currentTasksModel.Serial;

                MirevelDeviceTask tskActive = null;
                if (tskActive == null)                                                //если задача ещё не определена
                {
                    // A task that was already started on an earlier tick is continued before any
                    // new task is started.
                    foreach (MirevelDeviceTask tsk in _currentTasksModel.TaskCollOrdered)   //ищем задачу среди всех задач текущего устройства
                        if (tsk.TaskActiveState != 0)
                        {
                            tskActive = tsk;                                              //найдена активная - используем её
                            break;
                        }
                }
                if (tskActive == null)                                                //если в устройстве нет активной задачи то ищем первую не выполненную и включенную
                {
                    // Otherwise the first enabled task that has not yet succeeded is started.
                    // Setting state 1 marks it as active and makes the next handler perform its
                    // start step.
                    foreach (MirevelDeviceTask tsk in _currentTasksModel.TaskCollOrdered)
                        if (tsk.TaskIsEnabled && (tsk.TaskError != 1))
                        {
                            tsk.TaskActiveState = 1;                                      //начат первый такт
                            tskActive = tsk;
                            break;
                        }
                }
                if (tskActive == null)                                                //если задача опеределена - продолжаем
                {
                    // If the device has no task to run, it is released and the next tick moves on
                    // to another device.
                    _currentTasksModel = null;                                        //если активных задач нет то и задачи нет (теоретически этого быть не должно потому что устройства со сброшенными задачами фильтруются в коллекцию устройств с задачами через DoTasksState)
                }
                else
                {
                    // This is reached only while a task is active, so the error is reset to 0,
                    // meaning the task is running, on every tick.
                    tskActive.TaskError = 0;                                            //очищаем статус ошибки устанвливая принудительно - досюда не дойдёт если ещё или уже идёт 

                    //обновление ПО для ФУЗЗ или СТИ
                    if (tskActive.TaskTyp == TaskType.FirmwareUpd)
                    {
                        //обновление конфигурации по интерфейсу со СТИ или через USB для выбранного порта
                        if (_currentTasksModel.ConnectTyp == DeviceConnectTyp.ASC)
                        {
                            tskActive.TaskStatus = "Функция обновления ПО не доступна для подключения через ASCSMOS, Вы можете выполнить обновление ПО средствами ASCSMOS";
                            tskActive.TaskError = -1;                                     //ошибка
                            _currentTasksModel = null;                                    //предотвращаем дальнейшее выполнение обхода 
                        }
                        else
                            DoTasksTickFirmwareUpd(ref tskActive);
                    }

                    //очистка журнала
                    else if ((tskActive.TaskTyp == TaskType.ClearJWork) ||
                              (tskActive.TaskTyp == TaskType.ClearJService) ||
                              (tskActive.TaskTyp == TaskType.ClearJTelem) ||
                              (tskActive.TaskTyp == TaskType.ClearJCoord))
                        DoTasksTickReadJournal(ref tskActive);

                    //групповое чтение или запись конфигурации или получение версии
                    else if ((tskActive.TaskTyp == TaskType.BaseAllWrite) ||
                            (tskActive.TaskTyp == TaskType.BaseAllRead))
                        model = DoTasksTickWriteReadBase(ref tskActive);

                    //получение версии
                    else if (tskActive.TaskTyp == TaskType.BaseVerRead)
                        DoTasksTickWriteReadBase(ref tskActive);

                    //перезагрузка и переконфигурация
                    else if (tskActive.TaskTyp == TaskType.DevReboot)
                        DoTasksTickWriteReadBase(ref tskActive);

                    //неподдерживаемная задача
                    else
                    {
                        // A task type that is not listed here fails with -1, and the device is
                        // released.
                        tskActive.TaskStatus = "Ошибка: Тип задачи не поддерживается";
                        tskActive.TaskError = -1;
                        _currentTasksModel = null;                                  //предотвращаем дальнейшее выполнение обхода
                    }
                }
            }
            return model;
        }



        /// <summary>
        /// такт задачи
        /// </summary>
        /// <param name="tskActive">ссылка на задачу</param>
        private void DoTasksTickFirmwareUpd(ref MirevelDeviceTask tskActive)
        {
            switch (tskActive.TaskActiveState)                                     //какой такт активный 
            {
                case 1:
                    //инициализация запуска задачи

                    //проверка корректности пути файла ПО
                    if (tskActive.TaskParam1.Length < 1)                     //если путь файла не указан
                    {
                        tskActive.TaskStatus = "Не указан путь файла ПО";
                        tskActive.TaskActiveState = 0;                       //остановка
                        tskActive.TaskTimestamp = Time.NowToStr();           //фиксация окончания задачи
                        tskActive.TaskError = -5;                            //ошибка
                        _currentTasksModel = null;                           //предотвращаем дальнейшее выполнение обхода
                        return;
                    }
                    if (!Files.IsFile(tskActive.TaskParam1)) //если файл не существует или неверен
                    {
                        tskActive.TaskStatus = "Не правильно указан путь файла ПО";
                        tskActive.TaskActiveState = 0;                       //остановка
                        tskActive.TaskTimestamp = Time.NowToStr();           //фиксация окончания задачи
                        tskActive.TaskError = -5;                            //ошибка
                        _currentTasksModel = null;                           //предотвращаем дальнейшее выполнение обхода
                        return;
                    }

                    // The dialog is created once and then reused for later devices. The model and
                    // the file are assigned again on every start.
                    if (_windowTaskFirmwareUpd == null)
                    {
                        _windowTaskFirmwareUpd = new WindowWriteSbin(_currentTasksModel, 0, "");
                    }
                    _windowTaskFirmwareUpd.Model = _currentTasksModel;
                    _windowTaskFirmwareUpd.LoadSbinFile(tskActive.TaskParam1);
                    _windowTaskFirmwareUpd.StartThread();                    //стартуем записывающие потоки
                    tskActive.TaskActiveState = 2;                           //устанавливаем следующий такт состояния такта выполнения задачи
                    break;

                case 2:
                    //ожидаем не прошла ли updateFuzz запись и не прервалась ли она с ошибкой 
                    if (_windowTaskFirmwareUpd.ThreadBase == null)                    //запись засершилась по какой то причине - возможно ошибка
                    {
                        if (_windowTaskFirmwareUpd.Progress == 100)                          //если запись была успешной - останавливаем задачу и устанавливаем признак выполнения задачи
                        {
                            tskActive.TaskActiveState = 3;                   //завершение задачи (устанавливаем следующий такт состояния такта выполнения задачи - завершение выполнения задачи)
                        }
                        else                                                 //записть прервалась с ошибкой - отображем ошибку и останавливаем задачу
                        {
                            // The task status records the writer's last status and any result
                            // text, so the reason for the failure can be seen.
                            tskActive.TaskStatus = _windowTaskFirmwareUpd.Status; //фиксация последнего статуса ошибки

                            if (_windowTaskFirmwareUpd.Result.Length > 0)            //если был сформирован результат задачи (при условии что задача выполняется алгоритмически ВСЕГДА сопровождается формированием результата)
                                tskActive.TaskStatus += "; " + _windowTaskFirmwareUpd.Result; //фиксация последнего статуса качества результата

                            tskActive.TaskActiveState = 0;                       //остановка
                            tskActive.TaskTimestamp = Time.NowToStr();           //фиксация окончания задачи
                            tskActive.TaskError = -4;                            //ошибка
                            _currentTasksModel = null;                           //предотвращаем дальнейшее выполнение обхода 
                        }
                    }
                    else
                    //запись ещё идёт - фиксируем статус 
                    {
                        // The progress is truncated to a whole number for the status text. For
                        // example, 57.8 is shown as "выполнено 57%".
                        if (_windowTaskFirmwareUpd.Progress > 0)                                 //добавляем количество выполнения работы алгоритма
                            tskActive.TaskStatus = _windowTaskFirmwareUpd.Status + ", выполнено "
                                            + ((int)_windowTaskFirmwareUpd.Progress).ToString() + "%";
                        else
                            tskActive.TaskStatus = _windowTaskFirmwareUpd.Status;    //фиксация последнего статуса ошибки

                        if (_windowTaskFirmwareUpd.Result.Length > 0)                //если был сформирован результат задачи (при условии что задача выполняется алгоритмически ВСЕГДА сопровождается формированием результата)
                            tskActive.TaskStatus += "; " + _windowTaskFirmwareUpd.Result;    //фиксация последнего статуса качества результата

                        tskActive.TaskTimestamp = Time.NowToStr();               //фиксация окончания такта задачи
                    }
                    break;

                case 0:
                    break;

                // This is reached at state 3 on the tick after the thread finished successfully.
                // The task is recorded as done with error 1.
                default:             //завершение задачи устройства
                    tskActive.TaskStatus = "OK";
                    tskActive.TaskActiveState = 0;                           //остановка
                    tskActive.TaskTimestamp = Time.NowToStr();               //фиксация окончания задачи
                    tskActive.TaskError = 1;                                 //состояние успешного выполнения задачи
                    _currentTasksModel = null;                               //предотвращаем дальнейшее выполнение обхода
                    break;
            }
        }

        /// <summary>
        /// такт задачи
        /// </summary>
        /// <param name="tskActive">ссылка на задачу</param>
        /// <returns>возвращает модель устройства, от которого надо прочитать конфигурацию (null=если не надо)</returns>
        private MirevelDeviceModel DoTasksTickWriteReadBase(ref MirevelDeviceTask tskActive)
        {
                MirevelDeviceModel modelForReadConfig = null;
                switch (tskActive.TaskActiveState)             //какой такт активный
            {
                case 1:
                    //инициализация запуска задачи
                    //необходимо выполнить конфигурирование WindowWriteReadBase для старта чтения или записи БД
                    if (_windowTaskWriteReadBase == null) //если диалога конфигурации нет - создаём
                    {
                        // The dialog is created once and reused. Its operation is set again below
                        // for each task.
                        _windowTaskWriteReadBase = new WindowWriteReadBase(DeviceBaseOperation.Unknow, _currentTasksModel);
                    }
                    _windowTaskWriteReadBase.IsInvisible = true; //невидимый диалог
                    // SmartIO is switched off by default on every start. Only a group write turns
                    // it back on, and only if the configuration enables it.
                    _windowTaskWriteReadBase.IsSmartIO = false;  //фоновый опрос обязательно без SmartIO
                    _windowTaskWriteReadBase.Model = _currentTasksModel; //устаналиваем текущую модель устройства в диалоге фоновой задачи
                    //а это условия запуска групповой записи конфигурации в устройство
                    if (tskActive.TaskTyp == TaskType.BaseAllWrite)
                    {
                        _windowTaskWriteReadBase.IsSmartIO = Program.Config.SmartIO == 1;   //фоновый опрос без/или с учётом SmartIO
                        _windowTaskWriteReadBase.Oper = DeviceBaseOperation.Write;    //операция - запись
                    }
                        //это условия запуска группового чтения конфигурации из устройства
                    else if (tskActive.TaskTyp == TaskType.BaseAllRead)
                        _windowTaskWriteReadBase.Oper = DeviceBaseOperation.Read;     //операция - чтение
                    //это условия запуска чтения версии
                    else if (tskActive.TaskTyp == TaskType.BaseVerRead)
                    {
                        // For a version read, all block flags are cleared first so that only the
                        // version block is marked. It is then run as a command.
                        _currentTasksModel.RecursiveBlockOperationClear(); // Сбросить все флаги
                        _currentTasksModel.Config.BlockVersion.IsRead = true; // Чтобы отобразить на экране
                        _windowTaskWriteReadBase.Oper = DeviceBaseOperation.Command;    //операция - версия
                    }
                    else if (tskActive.TaskTyp == TaskType.DevReboot)
                        _windowTaskWriteReadBase.Oper = DeviceBaseOperation.Restart;
                    else
                    {
                        tskActive.TaskStatus = "Не правильно указан тип задачи";
                        tskActive.TaskActiveState = 0;                               //остановка
                        tskActive.TaskTimestamp = Time.NowToStr();                   //фиксация окончания задачи
                        tskActive.TaskError = -15;                                   //ошибка
                        _currentTasksModel = null;                                   //предотвращаем дальнейшее выполнение обхода
                        // An unknown type fails with -15 before any thread is started.
                        break;
                    }
                    _windowTaskWriteReadBase.StartThread();                              //стартуем записывающие потоки
                    tskActive.TaskActiveState = 2;                                       //устанавливаем следующий такт состояния такта выполнения задачи
                    break;

                case 2:
                    //ожидаем не прошла ли запись и не прервалась ли она с ошибкой 
                    if (_windowTaskWriteReadBase.ThreadBase == null)                             //запись засершилась по какой то причине - возможно ошибка
                    {
                        // Completion is judged by AllComplete and not by Progress.
                        if (_windowTaskWriteReadBase.AllComplete)                                //если запись была успешной - останавливаем задачу и устанавливаем признак выполнения задачи
                        {
                            tskActive.TaskActiveState = 3;                                       //завершение задачи (устанавливаем следующий такт состояния такта выполнения задачи - завершение выполнения задачи)
                        }
                        else                                                 //записть прервалась с ошибкой - отображем ошибку и останавливаем задачу
                        {
                            tskActive.TaskStatus = _windowTaskWriteReadBase.Status;          //фиксация последнего статуса ошибки

                            if (_windowTaskWriteReadBase.Result.Length > 0)                  //если был сформирован результат задачи (при условии что задача выполняется алгоритмически ВСЕГДА сопровождается формированием результата)
                                tskActive.TaskStatus += "; " + _windowTaskWriteReadBase.Result;  //фиксация последнего статуса ошибки

                            tskActive.TaskActiveState = 0;                                   //остановка
                            tskActive.TaskTimestamp = Time.NowToStr();                       //фиксация окончания задачи
                            tskActive.TaskError = -4;                                        //ошибка
                            _currentTasksModel = null;                               //предотвращаем дальнейшее выполнение обхода
                        }
                    }
                    else
                    //запись ещё идёт - фиксируем статус 
                    {
                        if (_windowTaskWriteReadBase.Progress > 0)                           //добавляем количество выполнения работы алгоритма
                            tskActive.TaskStatus = _windowTaskWriteReadBase.Status + ", выполнено "
                                            + ((int)_windowTaskWriteReadBase.Progress).ToString() + "%";
                        else
                            tskActive.TaskStatus = _windowTaskWriteReadBase.Status;          //фиксация последнего статуса ошибки

                        if (_windowTaskWriteReadBase.Result.Length > 0)                      //если был сформирован результат задачи (при условии что задача выполняется алгоритмически ВСЕГДА сопровождается формированием результата)
                            tskActive.TaskStatus += "; " + _windowTaskWriteReadBase.Result;  //фиксация последнего статуса качества результата

                        tskActive.TaskTimestamp = Time.NowToStr();                       //фиксация окончания такта задачи
                    }
                    break;

                case 0:
                    break;

                // When the task succeeds, a group write or group read clears the never-read state.
                // Only a group read returns the model, so the caller reads its configuration
                // again.
                default:             //завершение задачи устройства
                    //после групповой записи или чтения - устраняем состояние NeverRead
                    if (tskActive.TaskTyp == TaskType.BaseAllWrite || tskActive.TaskTyp == TaskType.BaseAllRead)
                        //если опросили модель  - то устраняем состояние NeverRead
                        _currentTasksModel.ModelWasNeverRead = false;

                    //после группового чтения - производим перечитывание
                    if (tskActive.TaskTyp == TaskType.BaseAllRead)
                        //если задача - чтения начального состояния - то прдеупреждаем о необходимости перечитывания конфигурации при следующем обходе
                        modelForReadConfig = _currentTasksModel;

                    tskActive.TaskStatus = "OK";
                    tskActive.TaskActiveState = 0;                                   //остановка
                    tskActive.TaskTimestamp = Time.NowToStr();                       //фиксация окончания задачи
                    tskActive.TaskError = 1;                                         //состояние успешного выполнения задачи
                    _currentTasksModel = null;                                   //предотвращаем дальнейшее выполнение обхода
                    break;
            }
            return modelForReadConfig;
        }


        /// <summary>
        /// такт задачи
        /// </summary>
        /// <param name="tskActive">ссылка на задачу</param>
        private void DoTasksTickReadJournal(ref MirevelDeviceTask tskActive)
        {
            switch (tskActive.TaskActiveState)             //какой такт активный 
            {
                case 1:
                    //инициализация запуска задачи
                    //диалог конфигурирования для чтения журнала
                    //необходимо выполнить конфигурирование WindowReadJournal для старта чтения журнала
                    MirevelDeviceModelConstJournal tmpJournalCFG = null;

                    List<MirevelDeviceModelConstJournal> journals = MirevelDeviceModelConst.GetJournals(_currentTasksModel.Typ);
                    // A device type with no journals fails with -17.
                    if (journals == null || journals.Count < 1)
                    {
                        tskActive.TaskStatus = "Работа с журналом не поддерживается устройством";
                        tskActive.TaskActiveState = 0;                              //остановка
                        tskActive.TaskTimestamp = Time.NowToStr();                  //фиксация окончания задачи
                        tskActive.TaskError = -17;                                  //ошибка
                        _currentTasksModel = null;                                  //предотвращаем дальнейшее выполнение обхода
                        break;
                    }

                    if (tskActive.TaskTyp == TaskType.ClearJWork)
                    {
                        // Рабочие записи
                        for (int i = 0; i < journals.Count; ++i)
                            if (journals[i].Name == "Рабочие записи")
                            {
                                tmpJournalCFG = journals[i];
                                break;
                            }
                    }
                    else if (tskActive.TaskTyp == TaskType.ClearJService)
                    {
                        // Сервисные записи
                        for (int i = 0; i < journals.Count; ++i)
                            if (journals[i].Name == "Сервисные записи")
                            {
                                tmpJournalCFG = journals[i];
                                break;
                            }
                    }
                    else if (tskActive.TaskTyp == TaskType.ClearJTelem)
                    {
                        // Телеметрия
                        for (int i = 0; i < journals.Count; ++i)
                            if (journals[i].Name == "Телеметрия")
                            {
                                tmpJournalCFG = journals[i];
                                break;
                            }
                    }
                    else if (tskActive.TaskTyp == TaskType.ClearJCoord)
                    {
                        // Координаты
                        for (int i = 0; i < journals.Count; ++i)
                            if (journals[i].Name == "Координаты")
                            {
                                tmpJournalCFG = journals[i];
                                break;
                            }
                    }

                    if (tmpJournalCFG == null)
                    {
                        tskActive.TaskStatus = "Работа с данным типом журнала не поддерживается устройством";
                        tskActive.TaskActiveState = 0;                              //остановка
                        tskActive.TaskTimestamp = Time.NowToStr();                  //фиксация окончания задачи
                        tskActive.TaskError = -16;                                  //ошибка
                        _currentTasksModel = null;                                  //предотвращаем дальнейшее выполнение обхода
                        break;
                    }

                    if (_windowTaskReadJournal == null)                             //если диалога для чтения журнала нет - создаём
                    {
                        // The dialog is created once and then reused. The model and journal are
                        // assigned again on every start, so a later device does not act on the
                        // previous one's journal.
                        _windowTaskReadJournal = new WindowReadJournal(0, JournalBaseOperation.Delete, _currentTasksModel, tmpJournalCFG);
                    }
                    _windowTaskReadJournal.Model = _currentTasksModel;              //устаналиваем текущую модель устройства
                    _windowTaskReadJournal.Journal = tmpJournalCFG;                 //определяем тип журнала
                    _windowTaskReadJournal.StartThread();                           //стартуем записывающие потоки
                    tskActive.TaskActiveState = 2;                                  //устанавливаем следующий такт состояния такта выполнения задачи
                    break;

                case 2:
                    //ожидаем не прошла ли операция и не прервалась ли она с ошибкой 
                    if (_windowTaskReadJournal.ThreadBase == null)                              //запись засершилась по какой то причине - возможно ошибка
                    {
                        // Completion is judged by AllComplete. A failure is recorded as -14.
                        if (_windowTaskReadJournal.AllComplete)                                 //если запись была успешной - останавливаем задачу и устанавливаем признак выполнения задачи
                        {
                            tskActive.TaskActiveState = 3;                                      //завершение задачи (устанавливаем следующий такт состояния такта выполнения задачи - завершение выполнения задачи)
                        }
                        else                                                 //записть прервалась с ошибкой - отображем ошибку и останавливаем задачу
                        {
                            tskActive.TaskStatus = _windowTaskReadJournal.Status;           //фиксация последнего статуса ошибки

                            if (_windowTaskReadJournal.Result.Length > 0)                   //если был сформирован результат задачи (при условии что задача выполняется алгоритмически ВСЕГДА сопровождается формированием результата)
                                tskActive.TaskStatus += "; " + _windowTaskReadJournal.Result; //фиксация последнего статуса качества результата

                            tskActive.TaskActiveState = 0;                                  //остановка
                            tskActive.TaskTimestamp = Time.NowToStr();                      //фиксация окончания задачи
                            tskActive.TaskError = -14;                                      //ошибка
                            _currentTasksModel = null;                              //предотвращаем дальнейшее выполнение обхода 
                        }
                    }
                    else
                    //запись ещё идёт - фиксируем статус 
                    {
                        if (_windowTaskReadJournal.Progress > 0)                            //добавляем количество выполнения работы алгоритма
                            tskActive.TaskStatus = _windowTaskReadJournal.Status + ", выполнено "
                                            + ((int)_windowTaskReadJournal.Progress).ToString() + "%";
                        else
                            tskActive.TaskStatus = _windowTaskReadJournal.Status;        //фиксация последнего статуса ошибки

                        if (_windowTaskReadJournal.Result.Length > 0)                       //если был сформирован результат задачи (при условии что задача выполняется алгоритмически ВСЕГДА сопровождается формированием результата)
                            tskActive.TaskStatus += "; " + _windowTaskReadJournal.Result;    //фиксация последнего статуса качества результата

                        tskActive.TaskTimestamp = Time.NowToStr();                          //фиксация окончания такта задачи
                    }
                    break;

                case 0:
                    break;

                default:             //завершение задачи устройства
                    tskActive.TaskStatus = "OK";
                    tskActive.TaskActiveState = 0;                                  //остановка
                    tskActive.TaskTimestamp = Time.NowToStr();                      //фиксация окончания задачи
                    tskActive.TaskError = 1;                                        //состояние успешного выполнения задачи
                    _currentTasksModel = null;                              //предотвращаем дальнейшее выполнение обхода 
                    break;
            }
        }


        //----------------------generate test device configuration--------------
        public void TestCreateDevices(MirevelDeviceTyp typ, int count)
        {
            while (count > 0)
            {
                uint serial = Rand.Get(300000);
                if (Add(typ, serial, true, false) != null)  //don't send show messagebox and add only unique devices
                {
                    count--;
                }
            }

        }

    }

    //---------------------------------------------------------
    // класс для Даннных списка подключений, для которых нет устройства в списке устройств
    //---------------------------------------------------------
    public class MirevelDeviceNotInList
    {
        /// <summary>
        /// A connection parked for a serial that is not in the device list. UpdateAttached moves it
        /// back into a model when a device with that serial is added.
        /// </summary>
        public MirevelDeviceConnect Connect { get; set; }         //ПСН-2 подключение, ассоциированное с устройством
        public UInt32 Serial { get; set; }                      //серийный номер устройства, для которого указано подключение к ПСН-2
        public MirevelOnline Online { get; set; }                 //признак возможности открытия связи с устройством через ПСН-2


        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="connect">ассоциированное подключение</param>
        /// <param name="serial">серийный номер конфигуриуемого устройства</param>
        /// <param name="online">признак открытия ПСН-2 сети</param>
        public MirevelDeviceNotInList(MirevelDeviceConnect connect, UInt32 serial, MirevelOnline online)
        {
            Connect = connect;
            Serial = serial;
            Online = online;
        }
    }

    public enum MirevelOnline
    {
        /// <summary>
        /// Offline is 0, so an unset value reads as Offline.
        /// </summary>
        Offline,
        Exist,
        Online,
        Usb
    }

    public delegate void MirevelDeviceManagerPcnHandler(object sender, MirevelOnline online, object data, uint serial);
}//namespace
