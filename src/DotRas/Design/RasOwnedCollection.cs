/*
 * Base for collections tied to a single owner object. The constructor hands a null owner to
 * ThrowHelper, then stores the reference. Derived collections read it back through the protected
 * Owner property. Element storage and behaviour come from RasCollection; this class adds only the
 * owner reference.
 */
using System;
using DotRas.Internal;

namespace DotRas.Design
{
    /// <summary>
    /// Represents a generic collection of objects that can be individually accessed by their owner. This class must be inherited.
    /// </summary>
    /// <typeparam name="TOwner">The type that represents the owning object.</typeparam>
    /// <typeparam name="TObject">The type that represents the elements in the collection.</typeparam>
    public abstract class RasOwnedCollection<TOwner, TObject> : RasCollection<TObject> where TOwner : class where TObject : class
    {
        /// <summary>
        /// Private and assigned only in the constructor, so subclasses can read it through Owner
        /// but never replace it.
        /// </summary>
        private TOwner _owner = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DotRas.Design.RasOwnedCollection&lt;TOwner, TObject&gt;"/> class.
        /// </summary>
        /// <param name="owner">The element that owns the collection.</param>
        /// <exception cref="System.ArgumentNullException">When <paramref name="owner"/> is null.</exception>
        protected RasOwnedCollection(TOwner owner)
        {
            // The parameter name "owner" is passed along so the resulting exception identifies the
            // argument.
            if (owner == null)
                ThrowHelper.ThrowArgumentNullException("owner");

            _owner = owner;
        }

        /// <summary>
        /// Gets the owner of the collection.
        /// </summary>
        /// <value>
        /// The <typeparamref name="TOwner"/> that represents the owner of the collection.
        /// </value>
        protected TOwner Owner
        {
            get
            {
                // Returns the same reference given at construction, since TOwner is constrained to
                // a class type.
                return _owner;
            }
        }
    }
}
