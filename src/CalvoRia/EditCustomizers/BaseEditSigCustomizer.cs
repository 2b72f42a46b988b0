/*
 * Base for edit customizers tied to a SigEnum module and an identifier string, both fixed at
 * construction from ConstructorParams. The scroll view is fetched through the inherited
 * commonDelegate on each read rather than cached.
 */
using CalvoRia.Enums;

namespace CalvoRia.EditCustomizers
{
	public abstract class BaseEditSigCustomizer : BaseEditCustomizer
	{
		public Microsoft.Maui.Controls.ScrollView ScrollView
		{
			get { return commonDelegate().ScrollView; }
		}

		public SigEnum Module
		{
			get { return module; }
		}

		public string IdSig
		{
			get { return idSig; }
		}

		public BaseEditSigCustomizer(ConstructorParams constructorParams)
		{
			commonDelegate = constructorParams.CommonDelegate;
			IsReadOnly = constructorParams.IsReadOnly;

			module = constructorParams.Module;
			idSig = constructorParams.IdSig;
		}

		#region Data

		readonly SigEnum module;
		readonly string idSig;

		#endregion

		public class ConstructorParams
		{
			public System.Func<CommonDescriptor> CommonDelegate { get; set; }

			public bool IsReadOnly { get; set; }

			public SigEnum Module { get; set; }

			public string IdSig { get; set; }

			public ConstructorParams()
			{
				// Customizers built without setting IsReadOnly are editable.
				IsReadOnly = false;
			}
		}
	}
}
