/*
 * Wraps one frequency band type and its enabled flag as a bindable object, and turns the type into
 * display text. The Name lookup table is static, so it is built once on first use and then shared
 * by every instance.
 */
namespace Logic.Objects
{
    using System.Collections.Generic;
    using Calvalin.SOLDAFEN;

	public class FrequencyBand : WMObject
	{
		private FrequencyBands m_type;
		private bool m_isEnabled;

		private static Dictionary<FrequencyBands, string> m_bandLookup;

        public FrequencyBands Type
		{
			get
			{
				return this.m_type;
			}

			// Name is derived from Type, so changing Type raises change notices for both
			// properties.
			set
			{
				this.m_type = value;
                this.OnPropertyChanged("Type");
                this.OnPropertyChanged("Name");
			}
		}

		public bool IsEnabled
		{
			get
			{
				return this.m_isEnabled;
			}

			// Besides its own notice, the setter asks the object reached through
			// WMManager.Instance().FrequencyBand to raise "HasChanged", so a list-wide dirty flag
			// can update whenever one band is toggled.
			set
			{
				this.m_isEnabled = value;
				WMManager.Instance().FrequencyBand.FirePropertyChanged("HasChanged");
				this.OnPropertyChanged("IsEnabled");
			}
		}

		public string Name
		{
			get
			{
				// The table is built lazily on the first Name read; a Type missing from it makes
				// the indexer throw KeyNotFoundException.
				if (m_bandLookup == null)
				{
					m_bandLookup = new Dictionary<FrequencyBands, string>();

					m_bandLookup.Add(FrequencyBands.No_Band, "No Band");
					m_bandLookup.Add(FrequencyBands.WCDMA_I, "WCDMA I");
					m_bandLookup.Add(FrequencyBands.WCDMA_II, "WCDMA II");
					m_bandLookup.Add(FrequencyBands.WCDMA_III, "WCDMA III");
					m_bandLookup.Add(FrequencyBands.WCDMA_IV, "WCDMA IV");
					m_bandLookup.Add(FrequencyBands.WCDMA_V, "WCDMA V");
					m_bandLookup.Add(FrequencyBands.WCDMA_VI, "WCDMA VI");
					m_bandLookup.Add(FrequencyBands.WCDMA_VII, "WCDMA VII");
					m_bandLookup.Add(FrequencyBands.WCDMA_VIII, "WCDMA VIII");
					m_bandLookup.Add(FrequencyBands.WCDMA_IX, "WCDMA IX");
					m_bandLookup.Add(FrequencyBands.WCDMA_X, "WCDMA X");
					m_bandLookup.Add(FrequencyBands.GSM_850, "GSM 850");
					m_bandLookup.Add(FrequencyBands.PGSM_900, "PGSM 900");
					m_bandLookup.Add(FrequencyBands.EGSM_900, "EGSM 900");
					m_bandLookup.Add(FrequencyBands.DCS_1800, "DCS 1800");
					m_bandLookup.Add(FrequencyBands.PCS_1900, "PCS 1900");
				}

				return m_bandLookup[this.Type];
			}
		}
	}
}
