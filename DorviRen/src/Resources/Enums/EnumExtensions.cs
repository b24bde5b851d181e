using System;
using System.ComponentModel;
using System.Reflection;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// Extension methods shared by the enums in this namespace.
	/// </summary>
	public static class EnumExtensions
	{
		#region Description
		/// <summary>
		/// Gives the text of the member's [Description] attribute. A member without one gives its
		/// name, a value that names no member gives its number, and a null (empty nullable) gives "".
		/// </summary>
		public static string Description(this Enum value)
		{
			if (value == null)
			{
				return "";
			}

			string sName = value.ToString();
			FieldInfo fieldInfo = value.GetType().GetField(sName);
			if (fieldInfo == null)
			{
				return sName;
			}

			DescriptionAttribute descriptionAttribute = fieldInfo.GetCustomAttribute<DescriptionAttribute>(false);
			return descriptionAttribute != null ? descriptionAttribute.Description : sName;
		}
		#endregion

		#region ToBool
		/// <summary>
		/// ENABLED gives true, DISABLED gives false.
		/// </summary>
		public static bool ToBool(this ENABLEDISABLE2 value)
		{
			return value == ENABLEDISABLE2.ENABLED;
		}
		#endregion
	}
}
