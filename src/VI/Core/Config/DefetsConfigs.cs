using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace VI.Core.Config
{
    /// <summary>
    /// One configured defect: the detection it screens, the limits a region must meet to count
    /// (Items) and the select groups that decide whether the defect type fails.
    /// </summary>
    public class DefetsConfigs : INotifyPropertyChanged
    {
        private bool _isOk = true;
        private PropertyChangedEventHandler _removedHandlers;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Used { get; set; }

        /// <summary>
        /// The name of the detection this defect screens.
        /// </summary>
        public string Type { get; set; }

        public string TypeLabel { get; set; }

        public int Level { get; set; }

        public int Priority { get; set; }

        public string QualityName { get; set; }

        public string ShowColor { get; set; }

        public List<ConfigItemEntity> Items { get; set; } = new List<ConfigItemEntity>();

        public List<ConfigItemEntity> Selects { get; set; } = new List<ConfigItemEntity>();

        /// <summary>
        /// False once the defect is found on the cell being screened.
        /// </summary>
        [XmlIgnore]
        public bool IsOk
        {
            get { return _isOk; }
            set
            {
                _isOk = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsOk)));
            }
        }

        /// <summary>
        /// Takes the current PropertyChanged listeners off and keeps them.
        /// </summary>
        public void RemovePropertyChangedEvent()
        {
            _removedHandlers += PropertyChanged;
            PropertyChanged = null;
        }

        /// <summary>
        /// Puts back the listeners that RemovePropertyChangedEvent took off.
        /// </summary>
        public void AddPropertyChangedEvent()
        {
            PropertyChanged += _removedHandlers;
            _removedHandlers = null;
        }
    }
}
