/*
 * Keeps a tuning chart and the decoder and dongle settings in step for WPF bindings. Setting
 * TuningUpdatesEnabled to true starts a 100 ms DispatcherTimer. Its tick fills a 512-float FFT
 * buffer from AudioLib.Decode, refreshes the chart and reads back the detected centre frequency.
 * Property setters store the new value, pass it to AudioLib, in some cases write it to application
 * settings, and raise PropertyChanged for each dependent property. Frequencies are held in display
 * units: in Scale96k mode these are absolute Hz around the dongle frequency, and DisplayFreqToFreq
 * turns them into the offsets the decoder takes.
 */
namespace Dashboard
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Collections.Specialized;
   using System.Linq;
   using System.Windows;
   using System.ComponentModel;
   using System.Windows.Controls;
   using System.Windows.Documents;
   using AudioLib;
   using System.Windows.Threading;
   using Ookii.Dialogs.Wpf;
   using Microsoft.Research.DynamicDataDisplay;
   using Microsoft.Research.DynamicDataDisplay.Common;
   using Microsoft.Research.DynamicDataDisplay.DataSources;
   using Microsoft.Win32;

   public class TuningViewModel : INotifyPropertyChanged
   {
      /// <summary>
      /// Auto-tune limits in display units. They are loaded from settings when the object is built
      /// and saved back by their setters.
      /// </summary>
      double _lowLimitFreq = Properties.Settings.Default.RangeMin;
      double _highLimitFreq = Properties.Settings.Default.RangeMax;
      /// <summary>
      /// Visible display range that the Clamped* properties and CentreFreq are held to. It starts
      /// at 0 to 48000 and changes only through SetFreqLimitMinMax.
      /// </summary>
      double _freqLimitMin = 0.0;
      double _freqLimitMax = 48000.0;
      /// <summary>
      /// Detected centre in display units. It is written on each timer tick and when the centre
      /// marker is dragged.
      /// </summary>
      double _centreFreq;
      bool _removeDC = true;
      /// <summary>
      /// Starts true to agree with the tuner bits in _trackingParams; FFTTunerState and AutoTune
      /// keep the two in step.
      /// </summary>
      bool _autoTune = true;
      /// <summary>
      /// Bit field sent whole to Decode.SetTrackingParams. Bits 0-2 hold the range limit, bits 4-5
      /// the tuner state, bit 6 the premix filter. 87 = 64 + 16 + 7, so the premix filter starts on
      /// (64) as PremixFilter does, the tuner state as "On" (16) and the range limit as "Clever" (7).
      /// </summary>
      int _trackingParams = 87;
      bool _monitorAudio;
      bool _premixFilter = true;
      /// <summary>
      /// Loaded from settings; the BiasT setter writes it back.
      /// </summary>
      bool _biasT = Properties.Settings.Default.BiasTEnabled;

      /// <summary>
      /// Fixed Y of the draggable markers. A marker point that arrives with an unchanged X and a
      /// different Y counts as a vertical-only drag and is snapped back.
      /// </summary>
      const double DraggablePosY = 10.0;

      /// <summary>
      /// Y values for the viewport line's first two points.
      /// </summary>
      const float ViewportMaxY = 350;
      const float ViewportMinY = 0;

      /// <summary>
      /// The data sources are built over these arrays. CollectFftOutput refills the data buffer in
      /// place and UpdateAxis refills the axis buffer, followed by RaiseDataChanged or a property
      /// notification.
      /// </summary>
      float[] _fftDataBuffer = new float[512];
      float[] _fftAxisBuffer = new float[512];

      EnumerableDataSource<float> _fftData;
      EnumerableDataSource<float> _viewportData;
      EnumerableDataSource<float> _fftAxis;

      ObservableCollection<AudioDevice> _inputAudioDevices = new ObservableCollection<AudioDevice>();
      ObservableCollection<AudioDevice> _outputAudioDevices = new ObservableCollection<AudioDevice>();

      AudioDevice _selectedOutputAudioDevice;
      AudioDevice _selectedInputAudioDevice;
      ChartPlotter _tuningChart;

      /// <summary>
      /// Starts in Scale96k. Setting this same mode again returns early, so the range fields move
      /// to dongle ±48 kHz only on the first DongleFrequencyInHz change.
      /// </summary>
      TuningDisplayModeEnum _tuningDisplayMode = TuningDisplayModeEnum.Scale96k;

      /// <summary>
      /// Dongle frequency in Hz. It is written by the DongleFrequency setter and by each Scale96k
      /// timer tick from Dongle.GetFrequency.
      /// </summary>
      uint _dongleFrequencyHz = 145925000;
      /// <summary>
      /// Guards the compare-and-write of _dongleFrequencyHz. C# locks are reentrant, so
      /// DongleFrequency's nested call into DongleFrequencyInHz while holding the lock does not
      /// block.
      /// </summary>
      object _dongleFrequencyLock = new object();
      /// <summary>
      /// Has no Tick handler and stays stopped until TuningUpdatesEnabled is set true.
      /// </summary>
      DispatcherTimer _tuningTimer = new DispatcherTimer();

      
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// No AudioLib call is made here; the decoder only learns these fields' values when a setter
      /// or the timer runs.
      /// </summary>
      public TuningViewModel()
      {
         _fftAxis = new EnumerableDataSource<float>(_fftAxisBuffer);
         _fftData = new EnumerableDataSource<float>(_fftDataBuffer);

         _inputAudioDevices.CollectionChanged += InputAudioDevices_CollectionChanged;
         _outputAudioDevices.CollectionChanged += OutputAudioDevices_CollectionChanged;

         // _fftData supplies only Y values and _fftAxis only X values. TuningChart pairs them in a
         // CompositeDataSource, so the n-th axis entry is the frequency of the n-th FFT bin.
         _fftData.SetYMapping(y => y);
         _fftAxis.SetXMapping(x => x);

         // This buffer is filled once here and never refreshed. Y is 350 at the first point, 0 at
         // the second and 0 for the other 510; only the X values move, when UpdateAxis rewrites
         // the shared axis buffer.
         float[] viewportBuffer = new float[512];
         viewportBuffer[0] = ViewportMaxY;
         viewportBuffer[1] = ViewportMinY;
         _viewportData = new EnumerableDataSource<float>(viewportBuffer);
         _viewportData.SetYMapping(Y => Y);
         _viewportData.RaiseDataChanged();

         
      }
      #region Event Handlers       
      /// <summary>
      /// Chooses the input device as devices are added. A device whose UniqueName matches the saved
      /// setting wins, is announced and ends the loop. Otherwise the first added device is kept,
      /// without notification, as a fallback while nothing is selected. Example: A then B (saved)
      /// added in one batch selects A, then B with a notification. Only NewItems is read, so
      /// removing a device leaves the selection unchanged.
      /// </summary>
      private void InputAudioDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (e.NewItems != null)
         {
            foreach (AudioDevice d in e.NewItems)
            {
               if (d != null && (d.UniqueName) == Properties.Settings.Default.AudioInputDevice)
               {
                  _selectedInputAudioDevice = d;
                  NotifyPropertyChanged("SelectedInputAudioDevice");
                  return;
               }
               else if (_selectedInputAudioDevice == null)
               {
                  _selectedInputAudioDevice = d;
               }
            }
         }
      }

      /// <summary>
      /// Same selection rule as the input handler, applied to the output list and the
      /// AudioOutputDevice setting.
      /// </summary>
      private void OutputAudioDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (e.NewItems != null)
         {
            foreach (AudioDevice d in e.NewItems)
            {
               if (d != null && (d.UniqueName) == Properties.Settings.Default.AudioOutputDevice)
               {
                  _selectedOutputAudioDevice = d;
                  NotifyPropertyChanged("SelectedOutputAudioDevice");
                  return;
               }
               else if (_selectedOutputAudioDevice == null)
               {
                  _selectedOutputAudioDevice = d;
               }
            }
         }      
      }      
      #endregion
     
      #region Datasources
      /// <summary>
      /// Setting a new chart hides its grid and legend and attaches data to its lines. The chart
      /// must contain LineGraph elements named fftLine and viewportLine, because the as-casts are
      /// used without a null check. The visible rectangle is not set here; the next UpdateAxis sets
      /// it.
      /// </summary>
      public ChartPlotter TuningChart
      {
         get
         {
            return _tuningChart;
         }
         set
         {
            if (value == _tuningChart)
            {
               return;
            }
            _tuningChart = value;

            _tuningChart.AxisGrid.Visibility = Visibility.Hidden;
            _tuningChart.Legend.Visibility = Visibility.Hidden;

            // Both composites share the one axis source, so both lines move together when
            // UpdateAxis rewrites it.
            var fftData = new IPointDataSource[] { TunerFftAxis, TunerFftData };
            var viewPortData = new IPointDataSource[] { TunerFftAxis, TunerViewportData };

            var fftLine = _tuningChart.FindName("fftLine") as LineGraph;
            var viewportLine = _tuningChart.FindName("viewportLine") as LineGraph;

            fftLine.DataSource = new CompositeDataSource(fftData);
            viewportLine.DataSource = new CompositeDataSource(viewPortData);
         }
      }

      /// <summary>
      /// Setting true starts 100 ms refreshes through OnTunerTimerTick. Removing the handler before
      /// adding it stops repeated true assignments from subscribing twice. Reading reports whether
      /// the timer is running.
      /// </summary>
      public bool TuningUpdatesEnabled
      {
         set
         {
            if (value)
            {
               _tuningTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
               _tuningTimer.Tick -= OnTunerTimerTick;
               _tuningTimer.Tick += OnTunerTimerTick;
               _tuningTimer.Start();
            }
            else
            {
               _tuningTimer.Stop();
               _tuningTimer.Tick -= OnTunerTimerTick;
            }
         }

         get
         {
            return _tuningTimer.IsEnabled;
         }
      }

      /// <summary>
      /// These sources are created once in the constructor and returned as the same instances for
      /// the object's lifetime.
      /// </summary>
      public EnumerableDataSource<float> TunerFftData
      {
         get { return _fftData; }
         set { } //readonly, ignore
      }
      public EnumerableDataSource<float> TunerViewportData
      {
         get { return _viewportData; }
         set { } //readonly, ignore
      }
      public EnumerableDataSource<float> TunerFftAxis
      {
         get { return _fftAxis; }
         set { } //readonly, ignore
      }

      #endregion

      #region FFT Tuner Settings

      /// <summary>
      /// Label/value pairs for the range-limit choice; a new list is built on each read. The values
      /// 0 to 7 sit directly in the low bits of _trackingParams.
      /// </summary>
      public List<KeyValuePair<string, int>> FFTRangeLimitList
      {
         get
         {
            return (new KeyValuePair<string, int>[]
            {
               new KeyValuePair<string, int>("Unlimited", 0),
               new KeyValuePair<string, int>("10Hz", 1),
               new KeyValuePair<string, int>("20Hz", 2),
               new KeyValuePair<string, int>("40Hz", 3),
               new KeyValuePair<string, int>("80Hz", 4),
               new KeyValuePair<string, int>("140Hz", 5),
               new KeyValuePair<string, int>("200Hz", 6),
               new KeyValuePair<string, int>("Clever", 7),
            }).ToList();
         }
      }

      /// <summary>
      /// The values are already shifted into the tuner field (16 = 1 &lt;&lt; 4, 32 = 2 &lt;&lt;
      /// 4), because FFTTunerState ORs them in unshifted.
      /// </summary>
      public List<KeyValuePair<string, int>> FFTTunerStateList
      {
         get
         {
            return (new KeyValuePair<string, int>[]
            {
               new KeyValuePair<string, int> ("Off", 0),
               new KeyValuePair<string, int>("On", 16),
               new KeyValuePair<string, int>("When Locked", 32),
            }).ToList();
         }
      }

      /// <summary>
      /// The getter reads the tuner field from _trackingParams. The setter clears that field, ORs
      /// in the value as given (so it must be 0, 16 or 32) and sends the whole word to the decoder.
      /// Example starting from 87: clearing bits 4-5 gives 39, and "When Locked" (32) then makes
      /// 71.
      /// </summary>
      public int FFTTunerState
      {
         get
         {
            return _trackingParams & Decode.MASK_FFT_TUNER;
         }
         set
         {
            if (FFTTunerState == value)
            {
               return;
            }
            _trackingParams &= ~Decode.MASK_FFT_TUNER;
            _trackingParams |= value;
            // AutoTune is true for both On and When Locked; only Off clears it.
            _autoTune = value != 0;
            AudioLib.Decode.SetTrackingParams(_trackingParams);

            NotifyPropertyChanged("FFTTunerState");
            NotifyPropertyChanged("AutoTune");  //Make 'AutotTune' checkbox reflect new state.
         }
      }
      /// <summary>
      /// The range limit occupies the low bits, so the value needs no shift. It is not masked, and
      /// only 0 to 7 leave the tuner and premix bits untouched.
      /// </summary>
      public int FFTRangeLimit
      {
         get
         {
            return _trackingParams & Decode.MASK_FFT_RANGE_LIMIT;
         }
         set
         {
            if (FFTRangeLimit == value)
            {
               return;
            }
            _trackingParams &= ~Decode.MASK_FFT_RANGE_LIMIT;
            _trackingParams |= (value << 0);
            AudioLib.Decode.SetTrackingParams(_trackingParams);

            NotifyPropertyChanged("FFTRangeLimit");
         }
      }

      /// <summary>
      /// A plain on/off view of the tuner field: true writes 16 (On) and false writes 0. Turning it
      /// off and on again from When Locked (32) therefore ends in On, not When Locked.
      /// </summary>
      public bool AutoTune
      {
         get
         {
            return _autoTune;
         }
         set
         {
            if (_autoTune == value)
            {
               return;
            }

            _autoTune = value;            
            _trackingParams &= ~Decode.MASK_FFT_TUNER;
            _trackingParams |= (_autoTune ? (1 << 4) : (0 << 4));
            AudioLib.Decode.SetTrackingParams(_trackingParams);

            NotifyPropertyChanged("AutoTune");
            NotifyPropertyChanged("FFTTunerState"); //Make FFTTracking combo box reflect new state.
         }
      }
      /// <summary>
      /// Sets or clears every bit of MASK_PREMIX_ENABLE and sends the updated word.
      /// </summary>
      public bool PremixFilter
      {
         get
         {
            return _premixFilter;
         }
         set
         {
            if (_premixFilter == value)
            {
               return;
            }

            _premixFilter = value;      
            _trackingParams &= ~Decode.MASK_PREMIX_ENABLE;
            _trackingParams |= (_premixFilter ? Decode.MASK_PREMIX_ENABLE : 0);
            AudioLib.Decode.SetTrackingParams(_trackingParams);

            NotifyPropertyChanged("PremixFilter");
         }
      }

      /// <summary>
      /// Sent to the decoder on change and not persisted.
      /// </summary>
      public bool MonitorAudio
      {
         get
         {
            return _monitorAudio;
         }
         set
         {
            if (_monitorAudio == value)
            {
               return;
            }
            _monitorAudio = value;
            AudioLib.Decode.EnableMonitorAudio(_monitorAudio);

            NotifyPropertyChanged("MonitorAudio");
         }
      }

      /// <summary>
      /// Switches the dongle's bias-T and stores the choice in settings; unlike the limit setters,
      /// this setter does not call Save.
      /// </summary>
      public bool BiasT
      {
         get
         {
            return _biasT;
         }
         set
         {
            if (_biasT == value)
            {
               return;
            }
            _biasT = value;
            Dongle.EnableBiasT(_biasT);

            Properties.Settings.Default.BiasTEnabled = _biasT;
            NotifyPropertyChanged("BiasT");
         }
      }

      /// <summary>
      /// Passed to Decode.RemoveDCOffset on change; not persisted.
      /// </summary>
      public bool RemoveDC
      {
         get
         {
            return _removeDC;
         }
         set
         {
            if (_removeDC == value)
            {
               return;
            }

            _removeDC = value;
            AudioLib.Decode.RemoveDCOffset(_removeDC);

            NotifyPropertyChanged("RemoveDC");
         }
      }
      /// <summary>
      /// The getter clamps a stored value outside the visible range by going through the setter, so
      /// reading can raise PropertyChanged. Example: with a 0 to 48000 range, a stored 50000
      /// becomes 48000, and 48000 is returned.
      /// </summary>
      public double CentreFreq
      {
         get
         {
            //Force to be in range
            if (_centreFreq < _freqLimitMin)
            {
               CentreFreq = _freqLimitMin;
            }
            if (_centreFreq > _freqLimitMax)
            {
               CentreFreq = _freqLimitMax;
            }

            return _centreFreq;
         }
         set
         {
            if (_centreFreq == value)
            {
               return;
            }

            _centreFreq = value;

            // The marker point, the ±1300 Hz band edges and the text all derive from this value,
            // so each is re-announced.
            NotifyPropertyChanged("CentreFreq");
            NotifyPropertyChanged("CentreFreqAsPoint");
            NotifyPropertyChanged("TuningLowFreq");
            NotifyPropertyChanged("TuningHighFreq");
            NotifyPropertyChanged("DetectedFrequency");
         }
      }

      /// <summary>
      /// Marker position at the fixed height. Setting it with an unchanged X but a different Y only
      /// re-announces the point, so the marker snaps back. Otherwise X becomes the centre and is
      /// sent to the decoder. Example in Scale96k with the dongle at 145925000 Hz: dragging to
      /// 145930000 sends 5000. Timer updates go through CentreFreq instead and send nothing back.
      /// </summary>
      public Point CentreFreqAsPoint
      {
         get
         {
            return new Point(CentreFreq, DraggablePosY);
         }
         set
         {
            if (CentreFreq == value.X && value.Y != DraggablePosY)
            {
               NotifyPropertyChanged("CentreFreqAsPoint");
               return;
            }   
            CentreFreq = value.X;
            AudioLib.Decode.SetCentreFrequency(DisplayFreqToFreq(_centreFreq));      
         }
      }

      /// <summary>
      /// Where the low marker is drawn. A low limit above the whole range is drawn at the left
      /// edge; otherwise it is raised to the minimum. Example with a 0 to 48000 range: 60000 draws
      /// at 0, -5 at 0 and 1000 at 1000. The stored value is not changed.
      /// </summary>
      public double ClampedLowLimitFreq
      {
         get
         {
            if (LowLimitFreq > _freqLimitMax)
               return _freqLimitMin;
            else
               return Math.Max(LowLimitFreq, _freqLimitMin);
         }
      }

      /// <summary>
      /// Stores and saves the limit, then sends both limits, converted to decoder units, as the
      /// auto-tune range.
      /// </summary>
      public double LowLimitFreq
      {
         get
         {
            return _lowLimitFreq;
         }
         set
         {
            if (_lowLimitFreq == value)
            {
               return;
            }

            _lowLimitFreq = value;
            Dashboard.Properties.Settings.Default.RangeMin = _lowLimitFreq;
            Dashboard.Properties.Settings.Default.Save();

            // HighLimitFreq equals its clamped form only while it lies inside the visible range.
            // Example: with a 0 to 48000 range and high at 2000, setting low to 3000 moves high to
            // 3000. That nested set finds high not below low and stops, and both calls send the
            // range.
            if (_lowLimitFreq > _highLimitFreq && HighLimitFreq == ClampedHighLimitFreq)
            {
               //If low limit goes over high limit, move high limit out of the way
               //In addition: only do it if we are not clamped by the limits of the chart
               HighLimitFreq = _lowLimitFreq;
            }
            AudioLib.Decode.SetAutoTuneFrequencyRange(DisplayFreqToFreq(LowLimitFreq), DisplayFreqToFreq(HighLimitFreq));

            NotifyPropertyChanged("LowLimitFreq");
            NotifyPropertyChanged("ClampedLowLimitFreq");
            NotifyPropertyChanged("LowLimitFreqAsPoint");
            NotifyPropertyChanged("TuningChart");
         }
      }

      /// <summary>
      /// The marker is drawn at the clamped position, but a drag stores X as the raw limit.
      /// </summary>
      public Point LowLimitFreqAsPoint
      {
         get
         {
            return new Point(ClampedLowLimitFreq, DraggablePosY);
         }
         set
         {
            if (ClampedLowLimitFreq == value.X && value.Y != DraggablePosY)
            {
               NotifyPropertyChanged("LowLimitFreqAsPoint");
               return;
            }
            LowLimitFreq = value.X;
         }
      }

      /// <summary>
      /// Mirror of ClampedLowLimitFreq: a high limit below the whole range is drawn at the right
      /// edge; otherwise it is capped at the maximum.
      /// </summary>
      public double ClampedHighLimitFreq
      {
         get
         {
            if (HighLimitFreq < _freqLimitMin)
               return _freqLimitMax;
            else
               return Math.Min(HighLimitFreq, _freqLimitMax);
         }
      }

      /// <summary>
      /// Mirror of LowLimitFreq. It saves RangeMax and pulls the low limit down when the new high
      /// falls below it.
      /// </summary>
      public double HighLimitFreq
      {
         get
         {
            return _highLimitFreq;
         }
         set
         {
            if (_highLimitFreq == value)
            {
               return;
            }
      
            _highLimitFreq = value;
            Dashboard.Properties.Settings.Default.RangeMax = _highLimitFreq;
            Dashboard.Properties.Settings.Default.Save();

            if (_highLimitFreq < _lowLimitFreq && LowLimitFreq == ClampedLowLimitFreq)
            {  
               //If  high limit goes below low limit, move low limit out of the way, unless it is at the limits.
               LowLimitFreq = _highLimitFreq;
            }
            AudioLib.Decode.SetAutoTuneFrequencyRange(DisplayFreqToFreq(LowLimitFreq), DisplayFreqToFreq(HighLimitFreq));

            NotifyPropertyChanged("HighLimitFreq");
            NotifyPropertyChanged("ClampedHighLimitFreq");
            NotifyPropertyChanged("HighLimitFreqAsPoint");
            NotifyPropertyChanged("TuningChart");
         }
      }


      /// <summary>
      /// User-facing frequency in kHz. The getter rounds Hz to the nearest kHz, halves away from
      /// zero, so 145925500 Hz reads as 145926. The setter's cast drops any fractional kHz, and the
      /// uint product wraps in unchecked arithmetic for values above 4294967 kHz.
      /// </summary>
      public double DongleFrequency
      {
         get
         {
            return (uint)Math.Round(_dongleFrequencyHz/1000.0, MidpointRounding.AwayFromZero);
         }
         set
         {
            lock(_dongleFrequencyLock)
            {
               uint dongleFreqSetting = (uint)value * 1000;
               if(dongleFreqSetting == _dongleFrequencyHz)
                  return;

               // Through DongleFrequencyInHz, so the 96k display is recentred.
               DongleFrequencyInHz = dongleFreqSetting;
            
               // Stores the new Hz value in settings without Save, then tunes the dongle. This is
               // the only Dongle.SetFrequency call here; timer ticks read the frequency from the
               // dongle instead.
               Dashboard.Properties.Settings.Default.DongleFrequency = _dongleFrequencyHz;
               AudioLib.Dongle.SetFrequency(DongleFrequencyInHz);
            }
            NotifyPropertyChanged("DongleFrequency");
            NotifyPropertyChanged("DongleFrequencyDescription");
            NotifyPropertyChanged("TuningChart");
         }
      }

      /// <summary>
      /// Stores the Hz value. In Scale96k it also recentres the visible range on it, rebuilds the
      /// axis and resends the limits, whose decoder offsets change even though their display values
      /// do not. Example: limits of 145920000 and 145930000 send -5000 and 5000 with the dongle at
      /// 145925000, and -6000 and 4000 after it moves to 145926000.
      /// </summary>
      public uint DongleFrequencyInHz
      {
         get
         {
            return _dongleFrequencyHz;
         }
         set
         {
            lock(_dongleFrequencyLock)
            {
               if(value == _dongleFrequencyHz)
                  return;
               _dongleFrequencyHz = value;
            }
            // In Scale48k the range is fixed at 0 to 48000, so only the kHz views are refreshed.
            if(TuningDisplayModeEnum.Scale96k == TuningDisplayMode)
            {
               SetFreqLimitMinMax(_dongleFrequencyHz - 48000.0, _dongleFrequencyHz + 48000.0);   
               UpdateAxis();
               AudioLib.Decode.SetAutoTuneFrequencyRange(DisplayFreqToFreq(LowLimitFreq), DisplayFreqToFreq(HighLimitFreq));

               NotifyPropertyChanged("HighLimitFreq");
               NotifyPropertyChanged("ClampedHighLimitFreq");
               NotifyPropertyChanged("HighLimitFreqAsPoint");

               NotifyPropertyChanged("LowLimitFreq");
               NotifyPropertyChanged("ClampedLowLimitFreq");
               NotifyPropertyChanged("LowLimitFreqAsPoint");      
            }
            NotifyPropertyChanged("DongleFrequency");
            NotifyPropertyChanged("DongleFrequencyDescription");
         }
      }

      /// <summary>
      /// The band either side of the dongle, in kHz; at 145925 it reads ( 145877 kHz to 145973 kHz
      /// ).
      /// </summary>
      public string DongleFrequencyDescription
      {
         get
         {
            return String.Format("( {0:0} kHz to {1:0} kHz )", DongleFrequency - 48, DongleFrequency + 48);
         }
      }

      /// <summary>
      /// Converts a display frequency to decoder units: an offset from the dongle in Scale96k,
      /// unchanged in Scale48k. The subtraction is done in double before the float cast, so offsets
      /// keep whole-hertz precision.
      /// </summary>
      float DisplayFreqToFreq(double freq)
      {
         if(TuningDisplayMode == TuningDisplayModeEnum.Scale96k)
         {
            freq -= DongleFrequencyInHz;  //Range is [-48000, 48000]. Disp + vfo = true, so disp = true - vfo
         }
         return (float)freq;
      }

      /// <summary>
      /// Inverse of DisplayFreqToFreq; it turns the decoder's centre frequency into display units.
      /// </summary>
      float FreqToDisplayFreq(float freq)
      {
         if(TuningDisplayMode == TuningDisplayModeEnum.Scale96k)
         {
            freq += DongleFrequencyInHz;  
         }
         return freq;
      }

      /// <summary>
      /// Same drag rule as LowLimitFreqAsPoint, applied to the high limit.
      /// </summary>
      public Point HighLimitFreqAsPoint
      {
         get
         {
            return new Point(ClampedHighLimitFreq, DraggablePosY);
         }
         set
         {
            if (ClampedHighLimitFreq == value.X && value.Y != DraggablePosY)
            {
               NotifyPropertyChanged("HighLimitFreqAsPoint");
               return;
            }
            HighLimitFreq = value.X;
         }
      }

      public double FreqLimitMax
      {
         get
         {
            return _freqLimitMax;
         }
      }

      public double FreqLimitMin
      {
         get
         {
            return _freqLimitMin;
         }
      }

      /// <summary>
      /// Replaces the visible range and, if either end changed, re-announces everything drawn
      /// against it. The stored limits are not changed, only their clamped views. The CentreFreq
      /// notification makes bindings re-read it, which clamps it. Callers rebuild the axis
      /// themselves.
      /// </summary>
      public void SetFreqLimitMinMax(double min, double max)
      {
         bool redraw = false;

         if(min != _freqLimitMin)
         {
            redraw = true;
            _freqLimitMin = min;
         }
         if(max != _freqLimitMax)
         {
            redraw = true;
            _freqLimitMax = max;
         }
         if(redraw)
         {
            NotifyPropertyChanged("ClampedLowLimitFreq");
            NotifyPropertyChanged("ClampedHighLimitFreq");
            NotifyPropertyChanged("FreqLimitMin");
            NotifyPropertyChanged("FreqLimitMax");
            NotifyPropertyChanged("LowLimitFreqAsPoint");
            NotifyPropertyChanged("HighLimitFreqAsPoint");
            NotifyPropertyChanged("LowLimitFreq");
            NotifyPropertyChanged("HighLimitFreq");
            NotifyPropertyChanged("CentreFreq");
         }
      }

      /// <summary>
      /// Reads through CentreFreq, so the text is clamped to the visible range and formatted to
      /// whole hertz.
      /// </summary>
      public string DetectedFrequency
      {
         get
         {
            return String.Format("{0:0} Hz", CentreFreq);
         }
      }

      /// <summary>
      /// Switching mode replaces the visible range, then resends the limits and rebuilds the axis.
      /// Stored limits keep their values, so limits of 1000 and 2000 from Scale48k are drawn at the
      /// left and right edges of a 96k range around the dongle.
      /// </summary>
      public TuningDisplayModeEnum TuningDisplayMode
      {
         get
         {
            return _tuningDisplayMode;
         }
         set
         {
            if (_tuningDisplayMode == value)
               return;

            _tuningDisplayMode = value;

            switch (_tuningDisplayMode)
            {
            case TuningDisplayModeEnum.Scale48k:
               SetFreqLimitMinMax(       0.0, 48000.0); break;
            case TuningDisplayModeEnum.Scale96k:
               SetFreqLimitMinMax(DongleFrequencyInHz - 48000.0, DongleFrequencyInHz + 48000.0); break;
            }
            
            AudioLib.Decode.SetAutoTuneFrequencyRange(DisplayFreqToFreq(LowLimitFreq), DisplayFreqToFreq(HighLimitFreq));
            UpdateAxis();
         }
      }

      /// <summary>
      /// Spreads the 512 axis points evenly from FreqLimitMin to FreqLimitMax, both ends included.
      /// For a 96000 Hz range the step is 96000/511, about 187.9 Hz. With a chart attached it also
      /// sets the visible rectangle 600 Hz wider on each side and from -15 to 310 in Y.
      /// </summary>
      void UpdateAxis()
      {
         float currFFTAxisPoint = (float)(FreqLimitMax - FreqLimitMin) / (_fftAxisBuffer.Length - 1);

         for (int i = 0; i < _fftAxisBuffer.Length; i++)
         {
            _fftAxisBuffer.SetValue(i * currFFTAxisPoint + (float)FreqLimitMin, i);
         }
         if (TuningChart != null)
         {
            double width = FreqLimitMax - FreqLimitMin;
            TuningChart.Visible = new DataRect(FreqLimitMin - 600, -15, width + 1200, 325);
            TunerViewportData.RaiseDataChanged();
         }
         NotifyPropertyChanged("TunerFftAxis");
         NotifyPropertyChanged("TunerViewportData");
      }

      /// <summary>
      /// Band edges 1300 Hz either side of the centre; the empty setter discards writes.
      /// </summary>
      public double TuningLowFreq
      {
         get
         {
            return CentreFreq - 1300.0;
         }
         set { }
      }

      public double TuningHighFreq
      {
         get
         {
            return CentreFreq + 1300.0;
         }
         set { }
      }

      /// <summary>
      /// Returns a new placeholder device when nothing is selected. Setting null is ignored. A
      /// non-null device is stored and its UniqueName written to settings without Save.
      /// </summary>
      public AudioDevice SelectedInputAudioDevice
      {
         get
         {
            if (_selectedInputAudioDevice == null)
            {
               return new AudioDevice(-1, "Any", "Default Device");
            }
            return _selectedInputAudioDevice;
         }
         set
         {
            if (value != null)
            {
               _selectedInputAudioDevice = value;
               Dashboard.Properties.Settings.Default.AudioInputDevice = _selectedInputAudioDevice.UniqueName;
               NotifyPropertyChanged("SelectedInputAudioDevice");
            }
         }
      }

      public AudioDevice SelectedOutputAudioDevice
      {
         get
         {
            if (_selectedOutputAudioDevice == null)
            {
               return new AudioDevice(-1, "Any", "Default Device");
            }
            return _selectedOutputAudioDevice;
         }
         set
         {
            if (value != null)
            {
               _selectedOutputAudioDevice = value;
               Dashboard.Properties.Settings.Default.AudioOutputDevice = _selectedOutputAudioDevice.UniqueName;
               NotifyPropertyChanged("SelectedOutputAudioDevice");
            }
         }

      }

      /// <summary>
      /// The same collection for the object's lifetime; adding devices to it drives the selection
      /// handlers.
      /// </summary>
      public ObservableCollection<AudioDevice> InputAudioDevices
      {
         get { return _inputAudioDevices; }
         set { } //readonly, ignore
      }

      public ObservableCollection<AudioDevice> OutputAudioDevices
      {
         get { return _outputAudioDevices; }
         set { } //readonly, ignore
      }

      #endregion
      /// <summary>
      /// Runs on the dispatcher thread. In Scale96k the dongle frequency is read first, which may
      /// recentre the range, so the centre conversion below uses the current dongle. The FFT is
      /// then collected over -48000 to 48000 into the 512 bins, or over 0 to 48000 in Scale48k.
      /// </summary>
      public void OnTunerTimerTick(object sender, EventArgs e)
      {
         if (TuningDisplayMode == TuningDisplayModeEnum.Scale96k)
         {
            DongleFrequencyInHz = AudioLib.Dongle.GetFrequency();
            AudioLib.Decode.CollectFftOutput(-48000.0f, 48000, _fftDataBuffer);
         }
         else
         {
            AudioLib.Decode.CollectFftOutput(0, 48000, _fftDataBuffer);    
         }
         TunerFftData.RaiseDataChanged();
         CentreFreq = FreqToDisplayFreq(AudioLib.Decode.GetCentreFrequency());
      }

      /// <summary>
      /// Raises PropertyChanged with the given name; it is public, so code outside this class can
      /// raise it too.
      /// </summary>
      public void NotifyPropertyChanged(string info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
         }
      }

      /// <summary>
      /// Scale48k shows a fixed 0 to 48000 Hz range. Scale96k shows the dongle frequency ±48000 Hz
      /// and makes display frequencies absolute.
      /// </summary>
      public enum TuningDisplayModeEnum
      {
         Scale48k,
         Scale96k,
      }

   }
}
