/*
 * A serializable base for conditions whose id is a GUID string created on first read. XmlIgnore
 * keeps the id out of XML, so a deserialized object gets a new id.
 */
using System;
using System.Xml.Serialization;

namespace SmartButtons.Models.DynamicWindow
{
    [XmlInclude(typeof(WhenCondition))]
    [Serializable]
    public abstract class ConditionBase
    {
        private string _uniqueId;

        protected ConditionBase() { }

        [XmlIgnore]
        public  string UniqueId
        {
            get => _uniqueId??(_uniqueId = Guid.NewGuid().ToString());
            set => _uniqueId = value;
        }
    }
}
