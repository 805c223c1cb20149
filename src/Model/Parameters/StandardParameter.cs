using System.Linq;
using System.Text.Json.Serialization;
using Fi2NG.Model.Interface;
using Microsoft.VisualBasic;

namespace Fi2NG.Model.Parameters
{
    /// <summary>
    /// Only Tag and ParameterName are written to and read from the JSON configuration; JsonIgnore
    /// properties keep runtime state only.
    /// </summary>
    public class StandardParameter : IParameter
    {
        [JsonIgnore]
        public bool Selected { get; set; }
        public string Tag { get; set; } = string.Empty;
        /// <summary>
        /// Stays empty until configured. Fi2Room treats an empty name the same as a missing tag.
        /// </summary>
        public string ParameterName { get; set; } = string.Empty;
        [JsonIgnore]
        public string ParameterType { get; set; } = string.Empty;
        [JsonIgnore]
        public string Value { get; set; }

        // This constructor is used when loading a list of StandardParameters from JSON configuration file
        public StandardParameter()
        {
        }

        // This constructor is used when creating the default StandardParameters, only the value for Tag
        public StandardParameter(string tagName)
        {
            this.Tag = tagName;
        }

        // This constructor is used when creating all StandardParameters, with the mandatory properties added
        public StandardParameter(string tagName, string parameterName)
        {
            this.Tag = tagName;
            this.ParameterName = parameterName;
        }

        public override string ToString()
        {
            return this.ParameterName;
        }
    }
}
