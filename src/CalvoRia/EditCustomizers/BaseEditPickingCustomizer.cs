/*
 * Base for edit customizers that carry billing values. The constructor copies everything from a
 * ConstructorParams object into read-only fields once. The layout and comparison table are not
 * stored: they are looked up through the inherited commonDelegate each time they are read.
 */
using System.Collections.Generic;
using CalvoRia.Classes;
using CalvoRia.Enums;

namespace CalvoRia.EditCustomizers
{
	public abstract class BaseEditPickingCustomizer : BaseEditCustomizerWithLines
	{
		#region BaseEditPickingCustomizer implementation

		public BaseEditPickingCustomizer(ConstructorParams constructorParams)
		{
			commonDelegate = constructorParams.CommonDelegate;
			IsReadOnly = constructorParams.IsReadOnly;

			// Enum.Parse is case-sensitive and throws if BillingTypeVA is null or matches no
			// TypeVAEnum name or numeric value, so no instance is built with a bad billing type.
			billingTypeVA = (TypeVAEnum)System.Enum.Parse(typeof(TypeVAEnum), constructorParams.BillingTypeVA);
			billingType = constructorParams.BillingType;
			// The list reference is kept as given, so later changes the caller makes to that list
			// show through BillingDocs.
			billingDocs = constructorParams.BillingDocs;
			billingTargetSequence = constructorParams.BillingTargetSequence;
			deviceId = constructorParams.DeviceId;
		}

		public Microsoft.Maui.Controls.VerticalStackLayout StackLayout
		{
			// The delegate runs on every read, so this returns the layout of whatever descriptor
			// it yields at that moment, and throws NullReferenceException if CommonDelegate was
			// never set.
			get { return commonDelegate().VerticalStackLayout; }
		}

		public IDataTableContainer LignesCompare
		{
			get { return commonDelegate().LignesCompare; }
		}

		public TypeVAEnum BillingTypeVA
		{
			get { return billingTypeVA; }
		}

		public int BillingType
		{
			get { return billingType; }
		}

		public List<BillingDoc> BillingDocs
		{
			get { return billingDocs; }
		}

		public string BillingTargetSequence
		{
			get { return billingTargetSequence; }
		}

		public string DeviceId
		{
			get { return deviceId; }
		}

		public class ConstructorParams
		{
			public System.Func<CommonDescriptor> CommonDelegate { get; set; }

			public bool IsReadOnly { get; set; }

			public string BillingTypeVA { get; set; }

			public int BillingType { get; set; }

			public List<BillingDoc> BillingDocs { get; set; }

			public string BillingTargetSequence { get; set; }

			public string DeviceId { get; set; }

			/// <summary>
			/// IsReadOnly stays false unless the caller sets it.
			/// </summary>
			public ConstructorParams()
			{
				IsReadOnly = false;
			}
		}

		#endregion

		#region private

		readonly TypeVAEnum billingTypeVA;
		readonly int billingType;
		readonly List<BillingDoc> billingDocs;
		readonly string billingTargetSequence;
		readonly string deviceId;

		#endregion
	}
}
