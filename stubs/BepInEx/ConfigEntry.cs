// Stand-in for BepInEx's ConfigEntry<T>, ConfigDescription and acceptable value ranges: a bound setting
// whose Value is clamped to its range and saved to its file whenever it changes.
using System;
using System.Collections.Generic;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal ConfigEntryBase(ConfigFile configFile, string section, string key, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile; Section = section; Key = key; DefaultValue = defaultValue; Description = description;
        }

        public ConfigFile ConfigFile { get; }
        internal string Section { get; }
        internal string Key { get; }
        public object DefaultValue { get; }
        public ConfigDescription Description { get; }
        public abstract Type SettingType { get; }
        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        internal ConfigEntry(ConfigFile configFile, string section, string key, T defaultValue, ConfigDescription description)
            : base(configFile, section, key, defaultValue, description)
        {
            m_value = Clamp(defaultValue);
        }

        public override Type SettingType => typeof(T);

        public T Value
        {
            get => m_value;
            set
            {
                T clamped = Clamp(value);
                if (EqualityComparer<T>.Default.Equals(clamped, m_value)) return;
                m_value = clamped;
                ConfigFile.Save();
            }
        }

        public override object BoxedValue => Value;

        // The value read from the file, taken without saving.
        internal void Load(T value) => m_value = Clamp(value);

        private T Clamp(T value) => Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
            if (maxValue == null || minValue == null) throw new ArgumentNullException(maxValue == null ? nameof(maxValue) : nameof(minValue));
            if (minValue.CompareTo(maxValue) > 0) throw new ArgumentException("minValue must be lower than maxValue");
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }


        public override string ToDescriptionString() => "Acceptable value range: From " + TomlText.Write(MinValue) + " to " + TomlText.Write(MaxValue);
    }
}
