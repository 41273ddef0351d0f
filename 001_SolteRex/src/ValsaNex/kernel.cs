using System;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Background thread that keeps the device connection in step with EnableMonitorReads and,
    /// while it is on, polls the diagnostic blocks one after another.
    /// </summary>
    public class Kernel : ModuleThreadBase
	{
		private MirevelDeviceConnect	_device;
		
		private MirevelDeviceModel	_model;


		public MirevelDeviceConnect Device
		{
			get
			{
				return _device;
			}
			set
			{
				_device = value;
			}
		}

		public MirevelDeviceModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				_model = value;
			}
		}

		public Boolean EnableMonitorReads
		{
			get;
			set;
		}

        public Kernel() : base("Garnovel.Kernel")
        {
			EnableMonitorReads = false;
			_device = null;
			_model = null;
		}

		/// <summary>
		/// Each pass reads the blocks in a fixed order. A failed read skips the remaining reads,
		/// and the pass then disconnects so the next pass reconnects.
		/// </summary>
		protected override void OnExecute()
		{
			Int32 timeLatest = Environment.TickCount;

			while (true)
			{
				var waitResult = WaitEvent(TIMEOUT_DEFAULT);
				// On shutdown the connection is closed before the loop exits, so the port is not
				// left open.
				if (waitResult == ThreadWaitResult.Break)
				{
					if (_device != null && _device.IsConnected)
					{
						_device.Disconnect();
					}

					break;
				}

				if (_device == null || _model == null)
				{
					continue;
				}

				// For an incoming GPRS link with the monitor off, a short connect/disconnect every
				// TIMEOUT_PING ticks clears the undefined-activity flag. With the monitor on, only
				// the timer is reset.
				if (_device.IsGprsIncoming() && (Environment.TickCount - timeLatest > TIMEOUT_PING))
				{
					// соединения нет, время вышло, пингонем
					if (!EnableMonitorReads)
					{
						// нужно отключиться
						if (_device.IsConnected)
						{
							_device.Disconnect();
						}

						// установим только соединение, которое сбросит признак неопределенной активности
						// таким образом процесс пинга не соберается пока ключен монитор
						_device.Connect(MirevelDeviceTyp.Unknow, 0, EventInterruptThread);
						_device.Disconnect();
					}

					timeLatest = Environment.TickCount;
				}

				// Reconnecting only happens while monitoring is on; with it off, a leftover
				// connection is closed below.
				if ((false == _device.IsConnected) && EnableMonitorReads)
				{
					// произошло отключение - попробуем переподключиться
					_device.Connect(MirevelDeviceTyp.Unknow, 0, EventInterruptThread);
				}

				if (_device.IsConnected && !EnableMonitorReads)
				{
					// монитор отключен, а коннект остался - отключимся
					_device.Disconnect();
				}

				if (!_device.IsConnected)
				{
					continue;
				}

				if (!EnableMonitorReads)
				{
					continue;
				}

				Boolean isOk = true;
				// The state is checked between every read so that suspend or stop take effect
				// within about one step instead of after the whole pass.
				if (ThreadState == ModuleThreadState.Suspending) continue;
				if (ThreadState == ModuleThreadState.Stoping) continue;
				System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов

				if (isOk)
				{
					MirevelDiagBlockBase block = _model.Diag.BlockTamper;
					isOk = _device.ReadDiag(0, ref block, -1);
				}

				if (ThreadState == ModuleThreadState.Suspending) continue;
				if (ThreadState == ModuleThreadState.Stoping) continue;
				System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов

				if (isOk)
				{
					MirevelDiagBlockBase block = _model.Diag.BlockRcd;
					isOk = _device.ReadDiag(0, ref block, -1);
				}

				if (ThreadState == ModuleThreadState.Suspending) continue;
				if (ThreadState == ModuleThreadState.Stoping) continue;
				System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов

				if (isOk)
				{
					MirevelDiagBlockBase block = _model.Diag.BlockPower;
					isOk = _device.ReadDiag(0, ref block, -1);
				}

				if (ThreadState == ModuleThreadState.Suspending) continue;
				if (ThreadState == ModuleThreadState.Stoping) continue;
				System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов

				// Zone diagnostics are read only when the config has that block, and never on the
				// type that has no zones.
				if (_model.Config.BlockShls != null && _model.Typ != MirevelDeviceTyp.Mirag_AXR_01)
				{
					// только если знаем, что этот блок есть

					if (isOk)
					{
						MirevelDiagBlockBase block = _model.Diag.BlockShls;
						isOk = _device.ReadDiag(0, ref block, -1);
					}

					if (ThreadState == ModuleThreadState.Suspending) continue;
					if (ThreadState == ModuleThreadState.Stoping) continue;
					System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов
				}

				if (isOk)
				{
					MirevelDiagBlockBase block = _model.Diag.BlockModem1;
					isOk = _device.ReadDiag(0, ref block, -1);
				}

				if (ThreadState == ModuleThreadState.Suspending) continue;
				if (ThreadState == ModuleThreadState.Stoping) continue;
				System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов

				if (isOk)
				{
					MirevelDiagBlockBase block = _model.Diag.BlockBalance;
					isOk = _device.ReadDiag(0, ref block, -1);
				}

				if (ThreadState == ModuleThreadState.Suspending) continue;
				if (ThreadState == ModuleThreadState.Stoping) continue;
				System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов				

				if (_model.Config.BlockOutputs != null)
				{
					// только если знаем, что этот блок есть

					if (isOk)
					{
						MirevelDiagBlockBase block = _model.Diag.BlockOutputs;
						isOk = _device.ReadDiag(0, ref block, -1);
					}

					if (ThreadState == ModuleThreadState.Suspending) continue;
					if (ThreadState == ModuleThreadState.Stoping) continue;
					System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов
				}

				if (_model.Config.BlockDallas != null)
				{
					// только если знаем, что этот блок есть

					if (isOk)
					{
						MirevelDiagBlockBase block = _model.Diag.BlockTemp;				
						isOk = _device.ReadDiag(0, ref block, -1);
					}

					if (ThreadState == ModuleThreadState.Suspending) continue;
					if (ThreadState == ModuleThreadState.Stoping) continue;
					System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов

					if (isOk)
					{
						MirevelDiagBlockBase block = _model.Diag.BlockExDs18;
						isOk = _device.ReadDiag(0, ref block, -1);
					}

					if (ThreadState == ModuleThreadState.Suspending) continue;
					if (ThreadState == ModuleThreadState.Stoping) continue;
					System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов
				}

                  // Only these two types have the radio extension; the same types show its section
                  // in MonitorControl.
                  if (_model.Typ == MirevelDeviceTyp.Mirag_A4_02 ||
                      _model.Typ == MirevelDeviceTyp.Mirag_AXR_01)
                   {
                        if (isOk)
                        {
                              MirevelDiagBlockBase block = _model.Diag.BlockTalralia;
                              isOk = _device.ReadDiag(0, ref block, -1);
                         }

                        if (ThreadState == ModuleThreadState.Suspending) continue;
                        if (ThreadState == ModuleThreadState.Stoping) continue;
                        System.Threading.Thread.Sleep(50); // посисать нафиг, нужно для корректной обработки приоритетов
                   }

                  // The view is notified only after a fully successful pass, so it never shows a
                  // mix of old and new blocks.
                  if (isOk)
                  {
                        RaiseCallbackAsync(null);
                  }
                  else
                  {
                        _device.Disconnect();
                  }
			}
		}

		/// <summary>
		/// Suspending drops the connection; the loop reconnects on its own once reads are enabled
		/// again.
		/// </summary>
		protected override void OnSuspendingThread()
		{
			if (_device != null)
			{
				if (_device.IsConnected)
				{
					_device.Disconnect();
				}
			}
		}
	}
}
