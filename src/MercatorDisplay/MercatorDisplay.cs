/*
 * Abstract contract: subclasses must implement Init, ShowMessage and Hide.
 */
namespace MercatorDisplay
{
	public abstract class MercatorDisplay {

        public abstract void Init ();
        public abstract void ShowMessage (string message);
        public abstract void Hide ();
	}
}
