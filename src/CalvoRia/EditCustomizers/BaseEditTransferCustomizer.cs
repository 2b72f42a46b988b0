/*
 * Base for line-based edit customizers keyed by a transfer id, piece number and type, all copied
 * once from ConstructorParams into read-only fields. The scroll view comes from the inherited
 * commonDelegate each time it is read.
 */
using System;
using Microsoft.Maui.Controls;

namespace CalvoRia.EditCustomizers
{
	public abstract class BaseEditTransferCustomizer : BaseEditCustomizerWithLines
	{
		#region BaseEditTransferCustomizer implementation

		public BaseEditTransferCustomizer(ConstructorParams constructorParams)
		{
			commonDelegate = constructorParams.CommonDelegate;
			IsReadOnly = constructorParams.IsReadOnly;

			transferId = constructorParams.TransferId;
			transferPiece = constructorParams.TransferPiece;
			transferType = constructorParams.TransferType;
		}

		public ScrollView ScrollView
		{
			// There is no null check, so the delegate must be set before this is read or the call
			// throws NullReferenceException.
			get { return commonDelegate().ScrollView; }
		}

		public string TransferId
		{
			get { return transferId; }
		}

		public long TransferPiece
		{
			get { return transferPiece; }
		}

		public int TransferType
		{
			get { return transferType; }
		}

		public class ConstructorParams
		{
			public System.Func<CommonDescriptor> CommonDelegate { get; set; }

			public bool IsReadOnly { get; set; }

			public string TransferId { get; set; }

			public long TransferPiece { get; set; }

			public int TransferType { get; set; }

			public string DeviceId { get; set; }

			public ConstructorParams()
			{
				// Editable unless the caller sets IsReadOnly to true.
				IsReadOnly = false;
			}
		}

		#endregion

		#region Data

		readonly string transferId;
		readonly long transferPiece;
		readonly int transferType;

		#endregion
	}
}
