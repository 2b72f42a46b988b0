using BarcodeScanning;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Data;
using PelnoVik.DataEntry;
using Mercator.Shared;
using PelnoVik;
using CalvoRia.Database;
using CalvoRia.Enums;
using CalvoRia.Utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Newtonsoft.Json;
using Scanner;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Utils;
using Newtonsoft.Json.Bson;
using CalvoRia.EditCustomizers;

namespace CalvoRia
{
	/// <summary>
	/// Représente un message envoyé depuis le serveur websocket vers l'application
	/// </summary>
	public class SocketNotification
	{
        /// <summary>
        /// Obtient ou définit le message envoyé par le serveur
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Obtient ou définit l'identifiant du plugin destinataire du message
        /// </summary>
        public string BundleId { get; set; }
        /// <summary>
        /// Obtient ou définit les paramètres envoyés au plugin par le serveur
        /// </summary>
        public Dictionary<string, object> DicoParams { get; set; }
        #region Constructeur
        /// <summary>
        /// Fournit le constructeur par défaut
        /// </summary>
        public SocketNotification() {}
        #endregion
    }
}
