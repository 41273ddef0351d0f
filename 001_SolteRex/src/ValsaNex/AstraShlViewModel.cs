/*
 * Wraps one integration sensor, numbered 5 to 36, as a bindable row over the shared device model.
 * Each property reads or writes one field of that sensor's entry in Config.BlockDvn.Astra.Sensors,
 * or its label in Config.BlockStrings.Shls. Sensor N maps to Sensors[N - 4] and to label Shls[N -
 * 5 + numOffset]. Writes mark the block they touch dirty. With no model or block, getters return 0
 * or an empty string and setters do nothing.
 */
using SolteRex;

namespace ValsaNex
{
	public class AstraShlViewModel: ModuleNotifyBase
	{
		#region FIELDS
		/// <summary>
		/// Модель данных
		/// </summary>
		private MirevelDeviceModel _model;
		/// <summary>
		/// Смещение в массиве BlockStrings.Shls
		/// </summary>
		private int _numOffset;
		/// <summary>
		/// Номер датчика интеграции (5 - 36)
		/// </summary>
		private int _num;
		#endregion
		
		#region PROPERTIES
		/// <summary>
		/// Fixed at construction; it selects the Sensors entry and the Shls label used by every
		/// other property.
		/// </summary>
		public int Num
		{
			get { return this._num; }
		}
		/// <summary>
		/// Уникальный адрес ШЛ-адреса устройства интеграции (РИП)
		/// </summary>
		public int AdrLog
		{
			get 
			{ 
				if(this._model != null &&
				   this._model.Config.BlockDvn != null)
				{
					// Index is _num - ASTRA_SENSORS_MIN_DIGIT + 1, so sensor 5 reads Sensors[1]
					// and sensor 36 reads Sensors[32].
					return this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].AdrLog;
				}
				else
				{
					return 0; 
				}
			}
			set 
			{ 
				// The comparison is made after the byte cast, so BlockDvn is marked dirty only on
				// a real change. A value above 255 keeps its low byte; for example, 300 is stored
				// as 44.
				if(this._model != null && 
				   this._model.Config.BlockDvn != null &&				   
				   this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].AdrLog	!= (byte)value)
				{
					this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].AdrLog = (byte)value;
					this._model.Config.BlockDvn.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Раздел ШС данного датчика интеграции
		/// </summary>
		public int Razdel
		{
			get 
			{ 
				if(this._model != null &&
				   this._model.Config.BlockDvn != null)
				{
					return this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].Razdel;
				}
				else
				{
					return 0; 
				}
			}
			set 
			{ 
				if(this._model != null && 
				   this._model.Config.BlockDvn != null &&
				   this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].Razdel != (byte)value)
				{
					this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].Razdel = (byte)value;
					this._model.Config.BlockDvn.IsDirty = true;
				}
			}	
		}
		/// <summary>
		/// 0 - зона неконтроллируемая, 1 - зона контроллируемая
		/// </summary>
		public int Rpu
		{
			// A non-zero Rpu is what makes AstraControl.Load list this sensor, so writing 0 drops
			// it on the next load.
			get 
			{ 
				if(this._model != null &&
				   this._model.Config.BlockDvn != null)
				{
					return this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].Rpu;
				}
				else
				{
					return 0; 
				}
			}
			set 
			{ 
				if(this._model != null && 
				   this._model.Config.BlockDvn != null &&
				   this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].Rpu	!= (byte)value)
				{
					this._model.Config.BlockDvn.Astra.Sensors[this._num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+1].Rpu = (byte)value;
					this._model.Config.BlockDvn.IsDirty = true;
				}
			}	
		}
		
		public string AstraShlText
		{
			get 
			{ 
				if(this._model != null && 
				   this._model.Config.BlockStrings != null)
				{
					// Sensor labels follow the first numOffset entries, so with numOffset 8,
					// sensor 5 uses Shls[8] and sensor 6 uses Shls[9].
					return this._model.Config.BlockStrings.Shls[_num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+_numOffset];
				}
				else
				{
					return ""; 
				}
			}
			set 
			{ 
				// A null value is ignored. Any other value is written and marks BlockStrings
				// dirty, even when it equals the current text.
				if(value != null && 
				   this._model != null && 
				   this._model.Config.BlockStrings != null)
				{
					this._model.Config.BlockStrings.Shls[_num-AstraControl.ASTRA_SENSORS_MIN_DIGIT+_numOffset] = value;
					this._model.Config.BlockStrings.IsDirty = true;
				}
			}	
		}
		#endregion
		
		#region CONSTRUCTOR
		public AstraShlViewModel(int numOffset,int num,MirevelDeviceModel model)
		{
			this._numOffset = numOffset;
			this._model = model;
			this._num = num;
		}
		#endregion
	}
}
