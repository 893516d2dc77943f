using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class Time
{

    private int hourField;

    private int minuteField;

    private int secondField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Hour
    {
        get
        {
            return this.hourField;
        }
        set
        {
            this.hourField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Minute
    {
        get
        {
            return this.minuteField;
        }
        set
        {
            this.minuteField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Second
    {
        get
        {
            return this.secondField;
        }
        set
        {
            this.secondField = value;
        }
    }
}
