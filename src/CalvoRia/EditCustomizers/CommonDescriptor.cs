/*
 * Shared, mutable state the customizers reach through a delegate: the page, controls, line tables,
 * scroll layout, and the modified and compare flags, all as public fields.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace CalvoRia.EditCustomizers
{
	public class CommonDescriptor
	{
		public Page Page;
		public ActivityIndicator ActivityIndicator;
		public List<IEditControl> Controls;

		public IDataTableContainer Lignes;
		public IDataTableContainer LignesCompare;

		public bool IsModified;
		public ScrollView ScrollView;
		public VerticalStackLayout VerticalStackLayout;

		public bool CompareMode;

		public CommonDescriptor() { }
	}
}
