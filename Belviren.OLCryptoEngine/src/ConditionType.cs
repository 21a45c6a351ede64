using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

[GeneratedCode("xsd", "4.7.3081.0")]
[Serializable]
[DebuggerStepThrough]
public class ConditionType
{
  private string fieldField;
  private string operatorField;
  private string valueField;

  public string Field
  {
    get => this.fieldField;
    set => this.fieldField = value;
  }

  public string Operator
  {
    get => this.operatorField;
    set => this.operatorField = value;
  }

  public string Value
  {
    get => this.valueField;
    set => this.valueField = value;
  }
}
