/*
 * Holds a device's frequency bands as editable FrequencyBand items, snapshots their enabled flags,
 * and serves as an ICommand handling "Apply" and "Cancel". Initialize must store the device before
 * UpdateBands or Apply run. UpdateBands reads the bands, rebuilds the list and takes a snapshot.
 * HasChanged compares the current flags against that snapshot. Apply writes every band to the
 * device and either keeps the result as the new snapshot or rolls back to the old one.
 */
using System;
using System.Collections.Generic;

namespace Logic.Objects
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Controls;
    using Lang;

    public class FrequencyBandObject : WMObject, ICommand
    {
        /// <summary>
        /// Last accepted enabled flag per band type. It needs a key for every band in Bands, or
        /// HasChanged and RejectChanges throw.
        /// </summary>
        private Dictionary<Calvalin.SOLDAFEN.FrequencyBands, bool> m_originalValues;
        private ObservableCollection<FrequencyBand> m_bands;
        private bool mIsSupported;

        public bool IsSupported
        {
            get
            {
                return this.mIsSupported;
            }

            set
            {
                this.mIsSupported = value;
                this.OnPropertyChanged("IsSupported");
            }
        }

        public ObservableCollection<FrequencyBand> Bands
        {
            get
            {
                return this.m_bands;
            }

            set
            {
                this.m_bands = value;
                this.OnPropertyChanged("Bands");
            }
        }

        /// <summary>
        /// Returns true at the first band whose flag differs from the snapshot, and false for an
        /// empty list.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                foreach (var v in this.Bands)
                {
                    if (v.IsEnabled != this.m_originalValues[v.Type])
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private WMMessage m_message = WMMessage.Instance();
        private Calvalin.SOLDAFEN.IDevice m_wmCore;

        public FrequencyBandObject()
        {
            this.Bands = new ObservableCollection<FrequencyBand>();
            this.m_originalValues = new Dictionary<Calvalin.SOLDAFEN.FrequencyBands, bool>();
        }

        public void Initialize(Calvalin.SOLDAFEN.IDevice wmCore)
        {
            this.m_wmCore = wmCore;
        }

        public void UpdateBands()
        {
            // When the registry hides band selection, the method returns early and leaves Bands
            // and the snapshot as they were.
            bool hideFreqBandSelection = Common.RegistryHandler.GetHideBandSelection();
            if (hideFreqBandSelection)
            {
                this.IsSupported = false;
                return;
            }
            
            int result = 0;

            // The status comes back through the ref argument, and 0 marks the feature as
            // supported. Bands is rebuilt from retval whatever the status.
            var retval = this.m_wmCore.GetFrequencyBands(ref result);

            this.IsSupported = (result == 0);

            this.Bands.Clear();
            foreach (var v in retval)
            {
                this.Bands.Add(new FrequencyBand { Type = v.type, IsEnabled = v.isEnabled });
            }

            // The freshly read state becomes the baseline, so HasChanged starts out false.
            this.AcceptChanges();
        }

        public void FirePropertyChanged(string name)
        {
            this.OnPropertyChanged(name);
        }

        private void ApplyChanges()
        {
            // Each UI band is copied, in list order, into the device's own band structure.
            List<Calvalin.SOLDAFEN.FrequencyBand> bands = new List<Calvalin.SOLDAFEN.FrequencyBand>();

            foreach (var v in this.Bands)
            {
                Calvalin.SOLDAFEN.FrequencyBand b = new Calvalin.SOLDAFEN.FrequencyBand();
                b.type = v.Type;
                b.isEnabled = v.IsEnabled;
                bands.Add(b);
            }

            int result = this.m_wmCore.SetFrequencyBands(bands);
            // On failure, the flags revert to the snapshot so the list again shows the last
            // accepted state, and then the error is shown.
            if (result == 0)                // no error
            {
                this.AcceptChanges();
            }
            else
            {
                this.RejectChanges();
                MessageBox.Show(this.m_message.SettingsFrequencyBandErrorText, this.m_message.Error, MessageBoxButtons.OK, MessageBoxImage.Error, MessageBoxIcon.WM);
            }
        }

        /// <summary>
        /// Each restored IsEnabled setter also raises its own notices; the final raise covers the
        /// object's own HasChanged.
        /// </summary>
        private void RejectChanges()
        {
            foreach (var v in this.Bands)
            {
                v.IsEnabled = this.m_originalValues[v.Type];
            }

            this.OnPropertyChanged("HasChanged");
        }

        /// <summary>
        /// The snapshot is cleared before refilling. Add throws if two bands share a type.
        /// </summary>
        private void AcceptChanges()
        {
            this.m_originalValues.Clear();
            foreach (var v in this.Bands)
            {
                this.m_originalValues.Add(v.Type, v.IsEnabled);
            }

            this.OnPropertyChanged("HasChanged");
        }

        /// <summary>
        /// Returns true for any parameter, so the command is never disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        private void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        public void Execute(object parameter)
        {
            // A non-string parameter becomes null and, like any other text, falls to the default
            // case and does nothing.
            string s = parameter as string;

            switch (s)
            {
                case "Cancel":
                    this.RejectChanges();
                    break;

                case "Apply":
                    this.ApplyChanges();
                    break;

                default:
                    break;
            }
        }
    }
}
