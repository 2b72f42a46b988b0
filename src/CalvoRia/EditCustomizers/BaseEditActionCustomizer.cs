using CalvoRia.Enums;
using Microsoft.Maui.Controls;
using System;

namespace CalvoRia.EditCustomizers
{
    /// <summary>
    /// Classe de base implémentant la personnalisation de l'interface utilisateur pour l'enregistrement d'une ligne d'action
    /// </summary>
    public abstract class BaseEditActionCustomizer : BaseEditCustomizer
	{		
		/// <summary>
		/// Affiche la vue de défilement automatique associée à la pièce en cours d'édition
		/// </summary>
		public ScrollView ScrollView => commonDelegate().ScrollView;

		/// <summary>
		/// Obtient l'identifiant de l'action en cours de modification
		/// </summary>
		public string ActionId { get; }

		/// <summary>
		/// Obtient le module Mercator de l'action en cours de modification
		/// </summary>
		public SigEnum ActionModule { get; }

		/// <summary>
		/// Obtient le module Mercator de l'action en cours de modification au format chaîne de caractères
		/// </summary>
		public string ActionIdSig { get; }

		/// <summary>
		/// Obtient le chemins vers le document de template de l'action en cours de modification
		/// </summary>
		public string ActionTempl { get; }

		/// <summary>
		/// Fournit le constructeur pour initialiser les paramètres de contrôle de l'interface utilisateur d'enregistrement d'une ligne d'action
		/// </summary>
		/// <param name="constructorParams">Fournit les paramètres à utiliser pour init</param>
		public BaseEditActionCustomizer(ConstructorParams constructorParams)
		{
			commonDelegate = constructorParams.CommonDelegate;
			IsReadOnly = constructorParams.IsReadOnly;
			ActionId = constructorParams.ActionId;
			ActionModule = constructorParams.ActionModule;
			ActionIdSig = constructorParams.ActionIdSig;
			ActionTempl = constructorParams.ActionTempl;
		}

		/// <summary>
		/// Contient l'ensemble des paramètres permettant d'initialiser la personnalisation de l'interface utilisateur d'enregistrement d'une ligne d'action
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
            /// Obtient ou définit l'identifiant de l'action en cours d'édition
            /// </summary>
            public string ActionId { get; set; }

            /// <summary>
            /// Obtient ou définit le module Mercator de l'action en cours de modification
            /// </summary>
            public SigEnum ActionModule { get; set; }

            /// <summary>
            /// Obtient ou définit le module Mercator de l'action en cours de modification au format chaîne de caractères
            /// </summary>
            public string ActionIdSig { get; set; }

            /// <summary>
            /// Obtient ou définit le chemins vers le document de template de l'action en cours de modification
            /// </summary>
            public string ActionTempl { get; set; }
        }
    }
}
