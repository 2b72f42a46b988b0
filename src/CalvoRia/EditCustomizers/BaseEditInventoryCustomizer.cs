using CalvoRia.Enums;
using Microsoft.Maui.Controls;
using System;

namespace CalvoRia.EditCustomizers
{
    /// <summary>
    /// Classe de base implémentant la personnalisation de l'interface utilisateur pour l'enregistrement d'un lot d'inventaire
    /// </summary>
    public abstract class BaseEditInventoryCustomizer : BaseEditCustomizerWithLines
	{		
		/// <summary>
		/// Affiche la vue de défilement automatique associée à la pièce en cours d'édition
		/// </summary>
		public ScrollView ScrollView => commonDelegate().ScrollView;

		/// <summary>
		/// Obtient l'identifiant sous forme de chaîne de caracères du lot d'inventaire actuellement en cours de modification
		/// </summary>
		public string InventoryId { get; }

		/// <summary>
		/// Obtient le numéro de pièce du lot d'inventaire actuellement en cours de modification
		/// </summary>
		public long InventoryPiece { get; }

		/// <summary>
		/// Obtient le type exact du lot d'inventaire actuellement en cours de saisie
		/// </summary>
		public int InventoryType { get; }

		/// <summary>
		/// Fournit le constructeur pour initialiser les paramètres de contrôle de l'interface utilisateur d'enregistrement d'un lot d'inventaire
		/// </summary>
		/// <param name="constructorParams">Fournit les paramètres à utiliser pour init</param>
		public BaseEditInventoryCustomizer(ConstructorParams constructorParams)
		{
			commonDelegate = constructorParams.CommonDelegate;
			IsReadOnly = constructorParams.IsReadOnly;

			// Sauvegarde le type de pièce à créer et l'identifiant de pièce

			InventoryId = constructorParams.InventoryId;
			InventoryPiece = constructorParams.InventoryPiece;
			InventoryType = constructorParams.InventoryType;
		}

		/// <summary>
		/// Contient l'ensemble des paramètres permettant d'initialiser la personnalisation de l'interface utilisateur d'enregistrement d'un lot d'inventaire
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
			/// Obtient ou définit l'identifiant sous forme de chaîne de caractères du lot d'inventaire à modifier : peut être vide s'il est à créer
			/// </summary>
			public string InventoryId { get; set; }

			/// <summary>
			/// Obtient ou définit le numéro de pièce à utiliser pour l'enregistrement : si le lot d'inventaire est en mode création et que le numéro de pièce n'est pas déterminable par cet identifiant, une erreur est levée
			/// </summary>
			public long InventoryPiece { get; set; }

			/// <summary>
			/// Obtient ou définit le type exact du lot d'inventaire à créer, si ce n'est pas déterminable par l'identifiant de lot
			/// </summary>
			public int InventoryType { get; set; }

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
