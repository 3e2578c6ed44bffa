/*
 * WPF converter that shows a link item's name, prefixed with the host-model text when the item is
 * the active document, and shows other values as their string form.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using RvRoomLink.DataModels;

namespace RvRoomLink.Converters;

[Obfuscation(Exclude = true, ApplyToMembers = false)]
public class LinkNameConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is LinkItem linkItem)
		{
			if (!linkItem.IsActiveDoc)
			{
				return linkItem.Name;
			}
			return UiText.HostModelPrefix() + linkItem.Name;
		}
		return value?.ToString();
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Returning Binding.DoNothing makes edits in the view leave the source untouched.
		return Binding.DoNothing;
	}
}
