namespace SolteRex
{
	/// <summary>
	/// Values run from 0 in declaration order, so each name's number is its position. Inserting or
	/// reordering entries changes the number of every entry after it.
	/// </summary>
	public enum JournalRecordType
	{
		/// <summary>
		/// The EnumText attribute gives the Russian label shown for each type. Put a new label next
		/// to its entry.
		/// </summary>
		[EnumText("Неизвестный")]
		Unk,
		[EnumText("GPS данные")]
		GpsData,
		[EnumText("Событие")]
		Evt,
		[EnumText("Телеметрические данные (значение АЦП)")]
		TelemDataAdc,
		[EnumText("Телеметрические данные (float)")]
		TelemDataFloat,
		[EnumText("Событие протокола contactID")]
		EvtContactId,  
		[EnumText("GPS данные (online)")]
		GpsDataOnline,
		[EnumText("Лог (код + данные)")]
		LogCodePlusData,
		[EnumText("Лог (строка)")]
		LogString,
		[EnumText("Событие с отметкой GPS")]
		EvtGps,
		[EnumText("Телеметрические данные (id + index)")]
		Telem2Data,
		[EnumText("Телеметрические данные (id + index и отметка gps)")]
		Telem2DataGps,
		/// <summary>
		/// The attribute text says Length must stay last. It equals the number of real types (12)
		/// and serves as a count, not a record type.
		/// </summary>
		[EnumText("Последний перечислитель (всегда должен оставаться последним при добавлении новых!)")]
		Length
	}

	/// <summary>
	/// Closed is 0, so a new or default LinkState field starts as closed. Opening and Closing are
	/// in-between states alongside Opened and Listen.
	/// </summary>
	public enum LinkState
	{
		Closed,
		Opened,
		Listen,
		Opening,
		Closing
	}

	/// <summary>
	/// Unknow is 0, so an unset language reads as unknown rather than as any real language. The
	/// names are used as spelled.
	/// </summary>
	public enum LocaleLanguage
	{
		Unknow,
		Russian,
		English,
		French,
		German,
		Kazakh,
		Ukrain
	}

	/// <summary>
	/// The high byte groups the codes: 0x01 thresholds and output mode, 0x02 signal lines, 0x03
	/// panel, loops and arming, 0x04 system faults, 0x05 fire units, 0x06 GPS inputs, 0x07 modem
	/// service. The low byte numbers events inside a group. All values fit in 16 bits.
	/// </summary>
	public enum JournalIDEventCode
	{
		MIRAJ_ID_EVENT_CODE_VALUE_LOW				= 0x0101, // - приближение к порогу тревоги
		MIRAJ_ID_EVENT_CODE_VALUE_HI				= 0x0102, // - приближение к порогу норма
		MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_ON			= 0x0103, // - включен режим технологического управления выходами
		MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_OFF			= 0x0104, // - выключен режим технологического управления выходами

		MIRAJ_ID_EVENT_CODE_LINE_LOST				=	0x0201, // - пропал сигнал
		MIRAJ_ID_EVENT_CODE_LINE_RESTORE			=	0x0202, // - восстановлен сигнал
		MIRAJ_ID_EVENT_CODE_ETHERNET_LOST			=	0x0203, // - пропал сигнал со стримера
		MIRAJ_ID_EVENT_CODE_ETHERNET_RESTORE		=	0x0204, // - восстановлен сигнал со стримера

		/// <summary>
		/// These two take the top of the 0x02 group rather than the next free numbers, which leaves
		/// 0x0205 to 0x02fc open for line events.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_DEVICE_LINK_LOST		=	0x02fd,
		MIRAJ_ID_EVENT_CODE_DEVICE_LINK_RESTORE		=	0x02fe,

		MIRAJ_ID_EVENT_CODE_JUMP_TO_SIM1			=	0x0301, // - переключение локального АРМ на SIM1
		MIRAJ_ID_EVENT_CODE_JUMP_TO_SIM2			=	0x0302, // - переключение локального АРМ на SIM2
		MIRAJ_ID_EVENT_CODE_LOAD_FACTORY_SETTINGS	=	0x0303, // - загрузка заводских установок
		MIRAJ_ID_EVENT_CODE_UNKNOWN_KEY				=	0x0304, // - считан неизвестный ключ
		MIRAJ_ID_EVENT_CODE_ACCOUNT_BALANCE_SIM1	=	0x0305, // - низкий баланс SIM1
		MIRAJ_ID_EVENT_CODE_ACCOUNT_BALANCE_SIM2	=	0x0306, // - низкий баланс SIM2
		MIRAJ_ID_EVENT_CODE_RESTART					=	0x0307, // - перезагрузка АРМа
		MIRAJ_ID_EVENT_CODE_REUSE					=	0x0308, // - включение АРМа
		MIRAJ_ID_EVENT_CODE_TEST					=	0x0309, // - тест АРМа
		MIRAJ_ID_EVENT_CODE_READ_KEY				=	0x030a, // - считан ключ
		/// <summary>
		/// 0x030b is not assigned. Enum.IsDefined returns false for it, and ToString prints the
		/// number.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_FAIL_SIM1				=	0x030c, // - отсутствует SIM1
		MIRAJ_ID_EVENT_CODE_FAIL_SIM2				=	0x030d, // - отсутствует SIM2
		MIRAJ_ID_EVENT_CODE_UNKNOWN_PASSWORD		=	0x030e, // - введен неизвестный пароль
		MIRAJ_ID_EVENT_CODE_EVENT_LOG_CLEARED		=	0x030f, // - очередь очищена
		MIRAJ_ID_EVENT_CODE_ALARM_SUPPRESSION		=	0x0310, // - Нажата тревожная кнопка
		MIRAJ_ID_EVENT_CODE_NORMAL_SUPPRESSION		=	0x0311, // - Тревожная кнопка в норме
		MIRAJ_ID_EVENT_CODE_POWER_OFF				=	0x0312,
		/// <summary>
		/// Loop state codes start at 0x0370 inside the 0x03 group. The normal, alarm and fault
		/// variants of one loop are separate codes, not flag bits added to a base value.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NOTDEFINE			=	0x0370, // - шлейф не определен	
    	MIRAJ_ID_EVENT_CODE_SENSOR_STATE_SHORT_CIRCUIT		=	0x0371,	// - шлейф в КЗ
		MIRAJ_ID_EVENT_CODE_SENSOR_STATE_GAP				=	0x0372,	// - шлейф в обрыве
		MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL				=	0x0373,	// - шлейф в норме
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NOTDEFINE	=	0x0374,	// - тревожный шлейф неопределенное состояние
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_SHORT_CIRCUIT	=	0x0375, // - тревожный шлейф в КЗ
		MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_GAP			=	0x0376, // - тревожный шлейф в обрыве
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NORMAL			=	0x0377,	// - тревожный шлейф в норме
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_READY			=	0x0378, // - шлейф в норме (готовность)
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_ON_GUARD		=	0x0379, // - шлейф в норме (на охране)
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FAULTINESS		=	0x037a, // - тревогу не определено или в КЗ или обрыв
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_ATTENTION		=	0x037b, // - внимание
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FIRE			=	0x037c, // - пожар
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FAULTINESS_SENSOR	=	0x037d, // - неисправность датчика
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_WAIT_FOR				=	0x037e, // - ожидание поступления значения тока по радио
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_OFF_GUARD		=	0x037f,
	  /// <summary>
	  /// Arming codes follow the loop states. 0x0380 disarms and 0x0381 arms, and the _UNDER and
	  /// _WITHOUT_RESET variants further down are separate codes.
	  /// </summary>
	  MIRAJ_ID_EVENT_CODE_OFF_GUARD							=	0x0380, // - снятие с охраны
	  MIRAJ_ID_EVENT_CODE_ON_GUARD							=	0x0381, // - постановка на охрану
	  MIRAJ_ID_EVENT_CODE_LAMP_MODE_CONTROL_WIRE_FAULTNESS	=	0x0382, // - неисправность в линии управления свето-звуковым табло
	  MIRAJ_ID_EVENT_CODE_SIREN_CONTROL_WIRE_FAULTNESS		=	0x0383, // - неисправность в линии управления сиреной
	  MIRAJ_ID_EVENT_CODE_LAMP_STATUS_CONTROL_WIRE_FAULTNESS=	0x0384, // - неисправность в линии состояния свето-звукового табло
	  MIRAJ_ID_EVENT_CODE_READER_WIRE_FAULTNESS				=	0x0385, // - неисправность в линии считывателя
	  MIRAJ_ID_EVENT_CODE_LAMP_MODE_CONTROL_WIRE_NORMAL		=	0x0386, // - норма в линии управления свето-звуковым табло
	  MIRAJ_ID_EVENT_CODE_SIREN_CONTROL_WIRE_NORMAL			=	0x0387, // - норма в линии управления сиреной
	  MIRAJ_ID_EVENT_CODE_LAMP_STATUS_CONTROL_WIRE_NORMAL	=	0x0388, // - норма в линии состояния свето-звукового табло
	  MIRAJ_ID_EVENT_CODE_READER_WIRE_NORMAL				=	0x0389, // - норма в линии считывателя
	  MIRAJ_ID_EVENT_CODE_START_ON_GUARD_PROCESS			=	0x038a, // - началось тестирование линий управления перед постановкой под охрану
	  MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS			=	0x038b,	//- неопределено состояние линии отделения
	  MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_SHORT_CIRCUIT	=	0x038c, // - неисправность КЗ в липии отделения
	  MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_GAP	=	0x038d,// - неисправность обрыв в липии отделения
	  MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL			=	0x038e, // - норма в линии управления отделения
	  MIRAJ_ID_EVENT_CODE_TM_LINE_FAULTINESS_SHORT_CIRCUIT	=	0x038f, // - неисправности в линии теста извещателей КЗ
	  MIRAJ_ID_EVENT_CODE_TM_LINE_FAULTINESS_GAP			=	0x0390, // - неисправности в линии теста извещателей обрыв
	  MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL_ALL		=	0x0391, // - все линии управления в норме
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_SHORT_CIRCUIT	=	0x0392,
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_GAP		=	0x0393,
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_SHORT_CIRCUIT	=	0x0394,
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_GAP	=	0x0395,
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR		=	0x0396, // - отделение, не определено состояние
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_RESTORE		=	0x0397, // - тревога снята
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTNESS_RESTORE	=	0x0398, // - норма в шлейфе датчика 
	  MIRAJ_ID_EVENT_CODE_OFF_GUARD_UNDER					=	0x0399, // - снятие под другим паролем
	  MIRAJ_ID_EVENT_CODE_ON_GUARD_UNDER					=	0x039a, // - постановка под другим паролем
	  MIRAJ_ID_EVENT_CODE_ON_GUARD_WITHOUT_RESET			=	0x039b, // - постановка на охрану не сброшенного шлейфа (в обход)
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_SHORT_CIRCUIT =	0x039c, // - отключен тревожный шлейф КЗ
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_GAP			=	0x039d, // - отключен тревожный шлейф обрыв
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_NORMAL		=	0x039e, // - отключен тревожный шлейф норма
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_ATTENTION	=	0x039f, // - возвращение из внимания
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_FIRE		=	0x03a0, // - возвращение из пожара
	  MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FIRE_AFTER_ATTENTION		=	0x03a1, // - переход внимание в пожар
	  MIRAJ_ID_EVENT_CODE_ON_GUARD_AFTER_REUSE					=	0x03a2, // - на охране после включения АРМ
	  MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_ALARM					=	0x03a3, // - отключен тревожный шлейф тревожная кнопка
	  MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_NORMAL					=	0x03a4, // - норма, снятие тревоги тревожной кнопкой
	  MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_NORMAL_AFTER_ERROR		=	0x03a5, // - норма в тревожной кнопке после неопространения
		/// <summary>
		/// 0x03a6 to 0x03a8 are skipped, so pre-alarm is 0x03a9.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SENSOR_PRE_ALARM					=	0x03a9, // - предварительное состояние тревоги

		/// <summary>
		/// Leak and gas events sit in their own block at 0x03d0, each an alarm followed by its
		/// restore code.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_LEAKAGE_ALARM							=	0x03d0,	// - тревога по протечке
		MIRAJ_ID_EVENT_CODE_LEAKAGE_RESTORE							=	0x03d1,	// - снятие тревоги по протечке
		MIRAJ_ID_EVENT_CODE_GAS_DETECTED_ALARM						=	0x03d2,	// - обнаружен горючий газ (метан)
		MIRAJ_ID_EVENT_CODE_GAS_DETECTED_RESTORE					=	0x03d3,	// - снятие тревоги по газу

		/// <summary>
		/// From 0x0401 to 0x0412 most faults come as pairs: an odd fault code followed by the even
		/// code that restores it.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SYSTEM_220V_FAULT						=	0x0401,	// - неисправности: нет 220
		MIRAJ_ID_EVENT_CODE_SYSTEM_220V_NORMAL						=	0x0402,	// - неисправности: норма 220
		MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_FAULT						=	0x0403,	// - неисправности: нет альтернативной связи
		MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_NORMAL						=	0x0404,	// - неисправности: норма альтернативной связи
		MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FAULT						=	0x0405,	// - неисправности: нет аккумулятора
		MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_NORMAL						=	0x0406,	// - неисправности: норма аккумулятора
		MIRAJ_ID_EVENT_CODE_SYSTEM_TAMPER_FAULT						=	0x0407,	// - неисправности: вскрытие корпуса
		MIRAJ_ID_EVENT_CODE_SYSTEM_TAMPER_NORMAL					=	0x0408,	// - неисправности: закрытие корпуса
		MIRAJ_ID_EVENT_CODE_SYSTEM_12V_FAULT						=	0x0409,	// - неисправности: нет 12V
		MIRAJ_ID_EVENT_CODE_SYSTEM_12V_NORMAL						=	0x040a,	// - неисправности: норма 12V
		MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_PARTITION_FAULT			=	0x040b,	// - неисправности: обрыв или замыкание линии интерфейса разделения
		MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_PARTITION_NORMAL			=	0x040c,	// - неисправности: норма линии интерфейса разделения
		/// <summary>
		/// 0x040d and 0x040e are commands received, not fault/normal pairs, even though they sit
		/// inside the paired range.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SYSTEM_RECEIVE_CONTROL_COMMAND_IMPULSE	=	0x040d,	// - неисправности: получена команда на контроль - импульс
		MIRAJ_ID_EVENT_CODE_SYSTEM_RECEIVE_CONTROL_COMMAND_TRIGGER	=	0x040e,	// - неисправности: получена команда на контроль - тригер
		MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_FAULT					=	0x040f,	// - неисправности: потеря связи с основным источником питания
		MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_FAULT				=	0x0410,	// - неисправности: потеря связи с резервным источником питания
		MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_NORMAL				=	0x0411,	// - неисправности: связь с основным источником питания в норме
		MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_NORMAL				=	0x0412,	// - неисправности: связь с резервным источником питания в норме
		MIRAJ_ID_EVENT_CODE_SYSTEM_UPDATE_SOFTWARE					=	0x0413,	// - режим обновления ПО
		MIRAJ_ID_EVENT_CODE_SYSTEM_CONFIG_MODE						=	0x0414,	// - режим конфигурации
		MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_ON							=	0x0415,	// - подключен КСП через интерфейс PIN
		MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_OFF							=	0x0416,	// - отключен КСП через интерфейс PIN
		MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_FAULT						=	0x0417,  // - ошибка модуля PIN
		/// <summary>
		/// The battery charge codes have no fault/normal pairing. They report charging modes one
		/// after another.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FORCE_CHARGE					=	0x0418, 
		MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_SLOW_CHARGE					=	0x0419, 
		MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_UNCHARGE						=	0x041a, 
		MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_CHARGE_PROCESS				=	0x041b, 
		/// <summary>
		/// 0x041c is not assigned, so the slot sensor pair begins at 0x041d and the odd/even fault
		/// pattern flips here: the fault is odd and the restore is even.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SYSTEM_SLOT_FAULT						=	0x041d,	// - срабатывание слотового датчика
		MIRAJ_ID_EVENT_CODE_SYSTEM_SLOT_NORMAL						=	0x041e,	// - закрытие слотового датчика

		MIRAJ_ID_EVENT_CODE_SYSTEM_INCORRECT_SMS					=	0x041f,	// - ошибка неверный формат пакета
		MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_TECNOLOGY			=	0x0420,	// - шлейф в норме (в технологическом режиме)
		MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_TECNOLOGY			=	0x0421,	// - тревога, на шлейфе (в технологическом режиме)

		MIRAJ_ID_EVENT_CODE_SYSTEM_LOCAL_CONFIGURE_EXIT				=	0x0422,	// - выход из режима конфигурации
		
		
		/// <summary>
		/// 0x0500 opens the fire-unit group. From 0x0501 on, most entries come in pairs of state
		/// and its opposite.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_STRELEC									=	0x0500,
		MIRAJ_ID_EVENT_CODE_STRELEC_FAULT							=	0x0501,
		/// <summary>
		/// This name has the same value, 0x0501, as MIRAJ_ID_EVENT_CODE_STRELEC_FAULT. C# allows
		/// the duplicate, but parsing a value gives one enum value for both names, and ToString or
		/// Enum.GetName may return either name. A switch cannot list both names as separate cases.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_NORMAL				=	0x0501,	// - основное питание норма
		MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_FAULT				=	0x0502,	// - основное питание неисправность
		MIRAJ_ID_EVENT_CODE_STRELEC_RESERV_POWER_NORMAL				=	0x0503,	// - резервное питание норма
		MIRAJ_ID_EVENT_CODE_STRELEC_RESERV_POWER_FAULT				=	0x0504,	// - резервное питание неисправность
		MIRAJ_ID_EVENT_CODE_STRELEC_CONNECT_NORMAL					=	0x0505,	// - связь изв.-ППК норма
		MIRAJ_ID_EVENT_CODE_STRELEC_CONNECT_FAULT					=	0x0506,	// - нет связи изв.-ППК
		MIRAJ_ID_EVENT_CODE_STRELEC_DUST_CHAMBER					=	0x0507,	// - неисправность пыльной камеры в датчике дыма
		MIRAJ_ID_EVENT_CODE_STRELEC_EXTERN_NOISE_FALSE				=	0x0508,	// - нет внешней помехи
		MIRAJ_ID_EVENT_CODE_STRELEC_EXTERN_NOISE_TRUE				=	0x0509,	// - внешняя помеха
		MIRAJ_ID_EVENT_CODE_STRELEC_DISCHARGE_AKB_NORMAL			=	0x050a,	// - восстановление заряда акб до рабочего
		MIRAJ_ID_EVENT_CODE_STRELEC_DISCHARGE_AKB_FAULT				=	0x050b,	// - разряженный аккумулятор
		MIRAJ_ID_EVENT_CODE_STRELEC_AKB_NORMAL						=	0x050c,	// - акб норма
		MIRAJ_ID_EVENT_CODE_STRELEC_AKB_FAULT						=	0x050d,	// - нет или неисправный аккумулятор 
		MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_PRESENT				=	0x050e,	// - появление 220 в
		MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_ABSENT				=	0x050f,	// - нет 220в
		MIRAJ_ID_EVENT_CODE_STRELEC_POWER_ON_PP						=	0x0510,	// - 220 питание ПП забирается
		MIRAJ_ID_EVENT_CODE_STRELEC_POWER_ON_DEVICE					=	0x0511,	// - 220 питание ПП не забирается
		MIRAJ_ID_EVENT_CODE_STRELEC_GROUP_RELAY_OFF_NORM			=	0x0512,	// - норма в группе реле выключены
		MIRAJ_ID_EVENT_CODE_STRELEC_GROUP_RELAY_OFF_FAULT			=	0x0513,	// - неисправность в группе реле выключены
		MIRAJ_ID_EVENT_CODE_STRELEC_SOUND_ALARM_OFF					=	0x0514,	// - выключить звуковой сигнал
		MIRAJ_ID_EVENT_CODE_STRELEC_SOUND_ALARM_ON					=	0x0515,	// - включить звуковой сигнал
		MIRAJ_ID_EVENT_CODE_STRELEC_CRACK_CASEAGE_OFF				=	0x0516,	// - корпус закрыт
		MIRAJ_ID_EVENT_CODE_STRELEC_CRACK_CASEAGE_ON				=	0x0517,	// - корпус открыт
		MIRAJ_ID_EVENT_CODE_STRELEC_CODE_FITTING					=	0x0518,	// - подбор кода 
		MIRAJ_ID_EVENT_CODE_STRELEC_CHILD_DEVICE_CHANGE				=	0x0519,	// - дочернее устройство сменилось
		MIRAJ_ID_EVENT_CODE_STRELEC_PP_CHANGE						=	0x051a,	// - ппк сменился
		MIRAJ_ID_EVENT_CODE_STRELEC_MANAGE_REMOTE_DEVICE			=	0x051b,	// - дистанционное управление устройством
		MIRAJ_ID_EVENT_CODE_STRELEC_SYSTEM_DEVICE_CHANGE			=	0x051c,	// - смена системного устройства
		MIRAJ_ID_EVENT_CODE_STRELEC_RESET_FIRE_AND_FAULT			=	0x051d,	// - сброс пожара и неисправностей
		/// <summary>
		/// 0x051e and 0x051f are skipped, so the alarm and warning events start at 0x0520.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_STRELEC_EVENT_ALARM						=	0x0520,	// - тревожное событие
		MIRAJ_ID_EVENT_CODE_STRELEC_EVENT_WARNING					=	0x0521,	// - событие предварительное
		
		MIRAJ_ID_EVENT_CODE_GPS_TURN_OFF_IGNITION					=	0x0600,	// - выключить зажигание
		MIRAJ_ID_EVENT_CODE_GPS_TURN_ON_IGNITION					=	0x0601,	// - включить зажигание
		/// <summary>
		/// The name says guard off, but the comment on it says arming. The code value 0x0602 is
		/// what counts, not either reading.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_GPS_GUARD_OFF							=	0x0602,	// - постановка на охрану
		MIRAJ_ID_EVENT_CODE_GPS_GUARD_OFF_ALARM						=	0x0603,	// - не поставлен на охрану
		MIRAJ_ID_EVENT_CODE_GPS_DELAY_ALARM							=	0x0604,	// - задержанная тревога
		MIRAJ_ID_EVENT_CODE_GPS_ALARM								=	0x0605,	// - тревога
		MIRAJ_ID_EVENT_CODE_GPS_NORMALIZE							=	0x0606,  // - норма во входе
		MIRAJ_ID_EVENT_CODE_GPS_NORMALIZE_AFTER_ERROR				=	0x0607,	// - норма во входе после не опрос датчика
		MIRAJ_ID_EVENT_CODE_GPS_GUARD_ON_FAIL						=	0x0608,	// - не удалось поставить на охрану
		MIRAJ_ID_EVENT_CODE_GPS_HAULAGE_ON							=	0x0609,	// - гжобок выбит
		MIRAJ_ID_EVENT_CODE_GPS_HAULAGE_OFF							=	0x060a,	// - гжобок внутри
		/// <summary>
		/// The two TOTAL codes summarize all inputs at once, unlike the per-input codes before
		/// them.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_TOTAL_ALARM								=	0x060b, // - была где то тревога
		MIRAJ_ID_EVENT_CODE_TOTAL_NORMAL							=	0x060c, // - норма во всех входах


		/// <summary>
		/// Modem service codes run without gaps from 0x0700 to 0x071d.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SERVICE_SEARCH_NET				=     0x0700, // - начали искать сеть
		MIRAJ_ID_EVENT_CODE_SERVICE_FOUND_NET				=     0x0701, // - нашли сеть
		MIRAJ_ID_EVENT_CODE_SERVICE_HW_MODEM_ERROR			=     0x0702,
		MIRAJ_ID_EVENT_CODE_SERVICE_REGULAR_SEARCH_NET		=     0x0703,
		MIRAJ_ID_EVENT_CODE_SERVICE_RETURN_NET				=     0x0704,
		MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_INTERNET			=     0x0705,
		MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_PPP				=     0x0706,
		MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_PPP				=     0x0707,
		MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_TCP				=     0x0708,
		MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_TCP				=     0x0709,
		MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_VOICE				=     0x070a,
		MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_DATA				=     0x070b,
		MIRAJ_ID_EVENT_CODE_SERVICE_SEND_SMS				=     0x070c,
		MIRAJ_ID_EVENT_CODE_SERVICE_INCOMING_RING			=     0x070d,
		MIRAJ_ID_EVENT_CODE_SERVICE_INCOMING_RING_INFO		=     0x070e,
		MIRAJ_ID_EVENT_CODE_SERVICE_HANG_UP					=     0x070f,
		MIRAJ_ID_EVENT_CODE_SERVICE_HANG_DOWN				=     0x0710,
		MIRAJ_ID_EVENT_CODE_SERVICE_COMAMND_MODE			=     0x0711,
		MIRAJ_ID_EVENT_CODE_SERVICE_DATA_MODE				=     0x0712,
		MIRAJ_ID_EVENT_CODE_SERVICE_READ_SMS				=     0x0713,
		MIRAJ_ID_EVENT_CODE_SERVICE_DELETE_SMS				=     0x0714,
		MIRAJ_ID_EVENT_CODE_SERVICE_START_SENDING			=     0x0715,
		MIRAJ_ID_EVENT_CODE_SERVICE_STOP_SENDING			=     0x0716,
		MIRAJ_ID_EVENT_CODE_SERVICE_VOICE_TEST_START		=     0x0717,
		MIRAJ_ID_EVENT_CODE_SERVICE_VOICE_TEST_STOP			=     0x0718,
		MIRAJ_ID_EVENT_CODE_SERVICE_INTERNET_TEST_ERROR		=     0x0719,
		MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_DATA_CONNECTION	=     0x071a,
		MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_TCP_CONNECTION	=     0x071b,
		MIRAJ_ID_EVENT_CODE_SERVICE_MAIN_IP_RETURN			=     0x071c,
		MIRAJ_ID_EVENT_CODE_SERVICE_TIMEOUT_GPRS_ACTIVITY	=     0x071d,
		/// <summary>
		/// The motion codes continue the 0x07 group after a gap: 0x071e to 0x0720 and 0x0723 to
		/// 0x0726 are unused.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SIB_MOTION_START				=     0x0721,
		MIRAJ_ID_EVENT_CODE_SIB_MOTION_STOP					=     0x0722,
		MIRAJ_ID_EVENT_CODE_SIB_MOTION_UNDEFINED			=     0x0727,
		/// <summary>
		/// 0x072f is the last code. A new service code can take a value below it that is not in
		/// use.
		/// </summary>
		MIRAJ_ID_EVENT_CODE_SERVICE_NO_SIM_CARDS			=     0x072f,
	}
}
