using CalvoRia.Enums;
using Microsoft.Maui.Controls;
using System;
using System.Data;
using System.Threading.Tasks;

namespace CalvoRia.EditCustomizers
{
    /// <summary>
    /// Classe de base implémentant la personnalisation de l'interface utilisateur pour l'enregistrement d'une pièce
    /// </summary>
    public abstract class BaseEditBillingCustomizer : BaseEditCustomizerWithLines
	{		
		/// <summary>
		/// Affiche la vue de défilement automatique associée à la pièce en cours d'édition
		/// </summary>
		public ScrollView ScrollView => commonDelegate().ScrollView;

		/// <summary>
		/// Obtient l'accès à la liste des lignes de la pièce en cours de modification sans pouvoir les modifier
		/// </summary>
		public IDataTableContainer LignesCompare => commonDelegate().LignesCompare;

		/// <summary>
		/// Obtient une valeur booléenne indiquant si la pièce est en cours d'ouverture en comparaison d'une pièce pour afficher les lignes similaires
		/// </summary>
		public bool CompareMode => commonDelegate().CompareMode;

		/// <summary>
		/// Obtient le type de pièce actuellement traitée en plus de la valeur booléenne indiquant s'il s'agit d'une vente ou d'un achat
		/// </summary>
		public TypeVAEnum BillingTypeVA { get; }

		/// <summary>
		/// Obtient l'identifiant sous forme de chaîne de caracères de la pièce actuellement en cours de modification
		/// </summary>
		public string BillingId { get; }

		/// <summary>
		/// Obtient le code journal de la pièce actuellement en cours de modification
		/// </summary>
		public string BillingJournal { get; }

		/// <summary>
		/// Obtient le numéro de pièce de la pièce actuellement en cours de modification
		/// </summary>
		public long BillingPiece { get; }

		/// <summary>
		/// Obtient le type exact de la pièce actuellement en cours de saisie
		/// </summary>
		public int BillingType { get; }

		/// <summary>
		/// Obtient l'identifiant de pièce de la pièce d'origine dans le cas d'une pièce de retour
		/// </summary>
		public string BillingTargetSequence { get; }

        /// <summary>
        /// Obtient l'identifiant du poste portable sur lequel l'application est en cours d'exécution
        /// </summary>
        public string DeviceId { get; }

        /// <summary>
        /// Fournit le constructeur pour initialiser les paramètres de contrôle de l'interface utilisateur d'enregistrement d'une pièce
        /// </summary>
        /// <param name="constructorParams">Fournit les paramètres à utiliser pour init</param>
        public BaseEditBillingCustomizer(ConstructorParams constructorParams)
		{
			commonDelegate = constructorParams.CommonDelegate;
			IsReadOnly = constructorParams.IsReadOnly;

			// Sauvegarde le type de pièce à créer et l'identifiant de pièce
			// On détermine si la pièce en cours d'ouverture est une entité de vente ou d'achat
			BillingId = constructorParams.BillingId;
			BillingTypeVA = (TypeVAEnum) System.Enum.Parse(typeof(TypeVAEnum), constructorParams.BillingTypeVA);
			BillingJournal = constructorParams.BillingJournal;
			BillingPiece = constructorParams.BillingPiece;
			BillingType = constructorParams.BillingType;
			BillingTargetSequence = constructorParams.BillingTargetSequence;
			DeviceId = constructorParams.DeviceId;
		}

		/// <summary>
		/// Appelée juste avant l'insertion d'un tiers dans un compte fournisseur
		/// </summary>
		/// <param name="e">Fournit les paramètres permettant de connaître le tiers et d'annuler l'exécution</param>
		public virtual void OnInsertingCustomerSupplier(InsertingCustomerSupplierEventArgs e)
		{
			// Rien
		}

		/// <summary>
		/// Appelée juste avant l'insertion d'un tiers dans un compte fournisseur
		/// </summary>
		/// <param name="e">Fournit les paramètres permettant de connaître le tiers et d'annuler l'exécution</param>
		public virtual Task OnInsertingCustomerSupplierAsync(InsertingCustomerSupplierEventArgs e)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Contient les paramètres passés au délégué <see cref="OnInsertingCustomerSupplier"> de la personnalisation de la pièce en cours d'édition
		/// </summary>
		public class InsertingCustomerSupplierEventArgs : EventArgs
		{
			/// <summary>
			/// Obtient ou définit une valeur indiquant si l'opération de "Enregistrer" doit être annulée par le délégué de personnalisation
			/// </summary>
			public bool CancelInsertingCustomerSupplier { get; set; }
            
            /// <summary>
            /// Obtient l'entrée Mercator associée au client
            /// </summary>
            public IEditEntry EntryCustomerSupplier { get; }

            /// <summary>
            /// Obtient la ligne de la table des tiers enregistrée
            /// </summary>
            public DataRow Tiers { get; }

            /// <summary>
            /// Fournit le constructeur par défaut pour initialiser les paramètres de contrôle du délégué
            /// </summary>
            /// <param name="entryCustomerSupplier">Fournit l'entrée associée au compte client</param>
            /// <param name="tiers">Contient les informations du compte client</param>
            public InsertingCustomerSupplierEventArgs(IEditEntry entryCustomerSupplier, DataRow tiers)
			{
				CancelInsertingCustomerSupplier = false;
                EntryCustomerSupplier = entryCustomerSupplier;
                Tiers = tiers;
            }
		}

		/// <summary>
		/// Contient l'ensemble des paramètres permettant d'initialiser la personnalisation de l'interface utilisateur d'enregistrement d'une pièce
		/// </summary>
		public class ConstructorParams
		{
			/// <summary>
			/// Obtient ou définit l'emplacement de mémoire contenant le délégué à appeler pour accéder aux propriétés communes de la pièce en cours d'édition
			/// </summary>
			public Func<CommonDescriptor> CommonDelegate { get; set; }

			/// <summary>
			/// Obtient ou définit une valeur indiquant si l'ouverture est faite en mode lecture seule
			/// </summary>
			public bool IsReadOnly { get; set; }

			/// <summary>
			/// Obtient ou définit le type de pièce devant être créée par le pilote ("V" pour vente, "A" pour achat)
			/// </summary>
			public string BillingTypeVA { get; set; }

			/// <summary>
			/// Obtient ou définit l'identifiant sous forme de chaîne de caractères de la pièce à modifier : peut être vide si la pièce est à créer
			/// </summary>
			public string BillingId { get; set; }

			/// <summary>
			/// Obtient ou définit le code journal de la pièce en cours d'édition : si la pièce est en mode création et que le code journal n'est pas déterminable par cet identifiant, une erreur est levée
			/// </summary>
			public string BillingJournal { get; set; }

			/// <summary>
			/// Obtient ou définit le numéro de pièce à utiliser pour l'enregistrement : si la pièce est en mode création et que le numéro de pièce n'est pas déterminable par cet identifiant, une erreur est levée
			/// </summary>
			public long BillingPiece { get; set; }

			/// <summary>
			/// Obtient ou définit le type exact de la pièce à créer, si ce n'est pas déterminable par l'identifiant de pièce
			/// </summary>
			public int BillingType { get; set; }

			/// <summary>
			/// Obtient ou définit l'identifiant de pièce de la pièce d'origine dans le cas d'une pièce de retour
			/// </summary>
			public string BillingTargetSequence { get; set; }

			/// <summary>
			/// Obtient ou définit l'identifiant du poste portable sur lequel l'application est en cours d'exécution
			/// </summary>
			public string DeviceId { get; set; }

			/// <summary>
			/// Fournit le constructeur par défaut
			/// </summary>
			public ConstructorParams()
			{
				IsReadOnly = false;
			}
		}
	}
}
