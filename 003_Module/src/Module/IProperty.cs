using System;
using System.Web.UI.WebControls.WebParts;

namespace Module
{
  /// <summary>
  /// Describes a setting by name, section, default value and value type, so values can be looked up
  /// and converted.
  /// </summary>
  public interface IProperty
  {
    //
    // Summary:
    //     Gets the property name.
    //
    // Returns:
    //     The property name.
    string Key();
    //
    // Summary:
    //     Gets the property section.
    //
    // Returns:
    //     The property section.
    string Section();

    //
    // Summary:
    //     Gets the property default value.
    //
    // Returns:
    //     The default value of the property.
    object Default();

    /// <summary>
    /// プロパティ値の型
    /// </summary>
    Type getValueType();
  }
}
