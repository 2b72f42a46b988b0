
/*
 * Holds the page, an optional activity indicator and the after-validation settings shared by every
 * edit descriptor, and copies them onto a button by reflection. Because the copy enumerates the
 * runtime type's public properties, a subclass's own properties travel with the shared ones
 * without extra code.
 */
namespace CalvoRia.Classes
{
    public abstract class EditBaseDescriptor
    {
        private readonly Page mPage;
        private readonly ActivityIndicator mActivityIndicator;

        public Page Page { get {  return mPage; } }
        public ActivityIndicator ActivityIndicator { get { return mActivityIndicator; } }

        public EditBaseDescriptor(Page page) : this(page, null)
        {
        }
        /// <summary>
        /// Defaults are set before page is checked for null; a null activity indicator is allowed,
        /// and the one-argument constructor passes it.
        /// </summary>
        public EditBaseDescriptor(Page page, ActivityIndicator activityIndicator)
        {
            RefreshListViewAfterValidation = false;
            PopAfterValidation = 0;
            ResetSearchAfterValidation = false;
            GoToBundleListAfterValidation = false;

            ArgumentNullException.ThrowIfNull(page);
            mPage = page;
            mActivityIndicator = activityIndicator;
        }

        public ItemDefaultValue[] DefaultValues {  get; set; }

        public bool RefreshListViewAfterValidation { get; set; }

        public int PopAfterValidation { get; set; }

        public bool ResetSearchAfterValidation { get; set; }

        public bool GoToBundleListAfterValidation { get; set; }

        public string InitialFocus { get; set; }

        public string[] ResetValuesAfterSaveError { get; set; }

        /// <summary>
        /// Each property value, Page and ActivityIndicator included, goes to a same-named button
        /// property and is skipped if the button lacks one. DefaultValues instead goes through the
        /// button's DefaultValuesFromTunnel method.
        /// </summary>
        public void TransferPropertiesToEditButton(Button button)
        {
            Type destType = button.GetType();

            foreach (var propInfo in this.GetType().GetProperties())
            {
                if (propInfo.Name != "DefaultValues")
                {
                    var propInDest = destType.GetProperty(propInfo.Name);

                    propInDest?.SetValue(button, propInfo.GetValue(this));
                }
                else
                {
                    var transferProp = destType.GetMethod("DefaultValuesFromTunnel");

                    transferProp.Invoke(button, [propInfo.GetValue(this)]);
                }
            }
        }


    }
}
