namespace Belviren.OLCryptoEngine
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class RuleDocRoot {
        
        private RuleDocRootFileInfo fileInfoField;
        
        private RuleType[] ruleListField;
        
        public RuleDocRootFileInfo FileInfo {
            get {
                return this.fileInfoField;
            }
            set {
                this.fileInfoField = value;
            }
        }
        
        [XmlArrayItemAttribute("Rule", IsNullable=false)]
        public RuleType[] RuleList {
            get {
                return this.ruleListField;
            }
            set {
                this.ruleListField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public class RuleDocRootFileInfo {
        
        private string versionField;
        
        [XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public class RuleType {
        
        private string nameField;
        
        private string encryptField;
        
        private string signField;
        
        private string hTMLField;
        
        private ConditionType[] conditionField;
        
        private RuleTypeKeyList keyListField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Encrypt {
            get {
                return this.encryptField;
            }
            set {
                this.encryptField = value;
            }
        }
        
        public string Sign {
            get {
                return this.signField;
            }
            set {
                this.signField = value;
            }
        }
        
        public string HTML {
            get {
                return this.hTMLField;
            }
            set {
                this.hTMLField = value;
            }
        }
        
        [XmlElementAttribute("Condition")]
        public ConditionType[] Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        public RuleTypeKeyList KeyList {
            get {
                return this.keyListField;
            }
            set {
                this.keyListField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(AnonymousType=true)]
    public class RuleTypeKeyList {
        
        private bool defaultKeyField;
        
        private string[] longKeyIDField;
        
        public bool DefaultKey {
            get {
                return this.defaultKeyField;
            }
            set {
                this.defaultKeyField = value;
            }
        }
        
        [XmlElementAttribute("LongKeyID")]
        public string[] LongKeyID {
            get {
                return this.longKeyIDField;
            }
            set {
                this.longKeyIDField = value;
            }
        }
    }
}
