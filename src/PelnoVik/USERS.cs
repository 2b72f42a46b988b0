/*
 * Exposes one DataRow as a typed object: the constructor hands the row to Record, then runs Init,
 * and after that each property reads or writes one column of that row by its literal name. The
 * properties keep no fields of their own, so a value set through one USERS instance is seen at
 * once by any other code holding the same DataRow, and changes made to the row elsewhere show
 * through the getters. Getters cast or unbox the stored object to a fixed CLR type. So each
 * column's DataType must match that type exactly and must not hold DBNull when read. Most columns
 * are bool flags, with a share of strings, a few Int16 values, one Byte and one Double.
 */
using System.Data;

namespace PelnoVik
{
    public partial class USERS : Record
    {
        /// <summary>
        /// Nothing in this constructor checks which columns the row has. A missing column shows up
        /// only when its property is first read or written, as an ArgumentException from the
        /// DataRow string indexer.
        /// </summary>
        public USERS(DataRow dataRow) : base(dataRow)
        {
            // Init runs after the base constructor has fully returned, so this is the first point
            // in the class where the properties can reach the row.
            Init();
        }


        /// <summary>
        /// The getter uses an explicit reference cast, so a DBNull.Value in ID throws
        /// InvalidCastException instead of giving null. A row made with NewRow gets DBNull in any
        /// column without a DefaultValue, so ID has to be filled before anything reads it.
        /// </summary>
        public string ID {
            get {return (string)DataRow["ID"] ;}
            // The setter writes straight into the row with no checks of its own. On an attached
            // row that is Unchanged, the assignment moves RowState to Modified; on a deleted row,
            // both get and set throw DeletedRowInaccessibleException.
            set {DataRow["ID"] = value ;}
        }


        /// <summary>
        /// Same pattern as ID. Because of the string cast, a column whose DataType is not String
        /// fails when this property is read, not when the object is built.
        /// </summary>
        public string CODE {
            get {return (string)DataRow["CODE"] ;}
            set {DataRow["CODE"] = value ;}
        }


        /// <summary>
        /// Read exactly as stored, with no trimming or case change, so the text compared elsewhere
        /// is the raw column value.
        /// </summary>
        public string NOM {
            get {return (string)DataRow["NOM"] ;}
            set {DataRow["NOM"] = value ;}
        }


        /// <summary>
        /// A plain string column. The property neither checks nor maps the value, so any text the
        /// row holds comes back as it is.
        /// </summary>
        public string LANGUE {
            get {return (string)DataRow["LANGUE"] ;}
            set {DataRow["LANGUE"] = value ;}
        }


        /// <summary>
        /// ID_DEPOT and ID_DEPOTS further down are separate columns with separate properties.
        /// Nothing here keeps one in step with the other.
        /// </summary>
        public string ID_DEPOT {
            get {return (string)DataRow["ID_DEPOT"] ;}
            set {DataRow["ID_DEPOT"] = value ;}
        }


        /// <summary>
        /// Like the other ID_ strings, this is only the stored text. No lookup of a related row
        /// happens in this property.
        /// </summary>
        public string ID_REP {
            get {return (string)DataRow["ID_REP"] ;}
            set {DataRow["ID_REP"] = value ;}
        }


        /// <summary>
        /// Bool getters unbox, which needs the boxed value to be exactly Boolean. A DBNull, or a
        /// column stored as Int32 holding 1, throws InvalidCastException instead of turning into
        /// true.
        /// </summary>
        public bool STOCK_VISU {
            get {return (bool)DataRow["STOCK_VISU"] ;}
            set {DataRow["STOCK_VISU"] = value ;}
        }


        /// <summary>
        /// STOCK_VISU and STOCK_MOD are independent columns. Setting STOCK_MOD to true leaves
        /// STOCK_VISU as it was, so any rule linking the two has to be kept by the caller.
        /// </summary>
        public bool STOCK_MOD {
            get {return (bool)DataRow["STOCK_MOD"] ;}
            set {DataRow["STOCK_MOD"] = value ;}
        }


        /// <summary>
        /// CLI_VISU and CLI_MOD follow the same split as the STOCK pair. Each is read and written
        /// on its own.
        /// </summary>
        public bool CLI_VISU {
            get {return (bool)DataRow["CLI_VISU"] ;}
            set {DataRow["CLI_VISU"] = value ;}
        }


        public bool CLI_MOD {
            get {return (bool)DataRow["CLI_MOD"] ;}
            set {DataRow["CLI_MOD"] = value ;}
        }


        /// <summary>
        /// The FOU, VEN and ACH pairs that follow repeat the _VISU/_MOD layout. The code enforces
        /// no order between the two members of a pair.
        /// </summary>
        public bool FOU_VISU {
            get {return (bool)DataRow["FOU_VISU"] ;}
            set {DataRow["FOU_VISU"] = value ;}
        }


        public bool FOU_MOD {
            get {return (bool)DataRow["FOU_MOD"] ;}
            set {DataRow["FOU_MOD"] = value ;}
        }


        public bool VEN_VISU {
            get {return (bool)DataRow["VEN_VISU"] ;}
            set {DataRow["VEN_VISU"] = value ;}
        }


        public bool VEN_MOD {
            get {return (bool)DataRow["VEN_MOD"] ;}
            set {DataRow["VEN_MOD"] = value ;}
        }


        public bool ACH_VISU {
            get {return (bool)DataRow["ACH_VISU"] ;}
            set {DataRow["ACH_VISU"] = value ;}
        }


        public bool ACH_MOD {
            get {return (bool)DataRow["ACH_MOD"] ;}
            set {DataRow["ACH_MOD"] = value ;}
        }


        /// <summary>
        /// AIDE is a bool column, unrelated in this code to the AIDE_URL and AIDE_TYPE properties
        /// further down. Changing one does not touch the others.
        /// </summary>
        public bool AIDE {
            get {return (bool)DataRow["AIDE"] ;}
            set {DataRow["AIDE"] = value ;}
        }


        /// <summary>
        /// GESTION and OUTILS are single bool columns with no paired _MOD or _VISU column in this
        /// class.
        /// </summary>
        public bool GESTION {
            get {return (bool)DataRow["GESTION"] ;}
            set {DataRow["GESTION"] = value ;}
        }


        public bool OUTILS {
            get {return (bool)DataRow["OUTILS"] ;}
            set {DataRow["OUTILS"] = value ;}
        }


        /// <summary>
        /// Unboxed as Double, so a column typed Decimal or Single throws on read even when the
        /// number fits. For example, a stored 10.5m fails the (double) unbox.
        /// </summary>
        public double MAX_REMISE {
            get {return (double)DataRow["MAX_REMISE"] ;}
            // The setter boxes the double it is given. A Double column then reads back the same
            // value through the getter, with no rounding added by this property.
            set {DataRow["MAX_REMISE"] = value ;}
        }


        /// <summary>
        /// PRIX_MOD sits apart from MAX_REMISE. The code keeps no link between the flag and the
        /// numeric limit.
        /// </summary>
        public bool PRIX_MOD {
            get {return (bool)DataRow["PRIX_MOD"] ;}
            set {DataRow["PRIX_MOD"] = value ;}
        }


        /// <summary>
        /// CRYPT is only a bool flag here. This property does no encryption or decryption of any
        /// column.
        /// </summary>
        public bool CRYPT {
            get {return (bool)DataRow["CRYPT"] ;}
            set {DataRow["CRYPT"] = value ;}
        }


        /// <summary>
        /// Stored and returned as a string. A DBNull value throws on read, as with every other
        /// string property here.
        /// </summary>
        public string SEQ_DEF {
            get {return (string)DataRow["SEQ_DEF"] ;}
            set {DataRow["SEQ_DEF"] = value ;}
        }


        /// <summary>
        /// Unboxed as Int16, so the column's DataType must be Int16. A boxed Int32 holding 3 throws
        /// InvalidCastException on read even though 3 fits in a short.
        /// </summary>
        public short NIVEAU {
            get {return (short)DataRow["NIVEAU"] ;}
            // The short parameter limits written values to -32768 through 32767. No narrower range
            // is checked here.
            set {DataRow["NIVEAU"] = value ;}
        }


        /// <summary>
        /// The BLOQ_DATE, BLOQ_REP and BLOQ_DEP bool columns are read and written independently of
        /// the DATE_MDY, ID_REP and ID_DEPOT properties.
        /// </summary>
        public bool BLOQ_DATE {
            get {return (bool)DataRow["BLOQ_DATE"] ;}
            set {DataRow["BLOQ_DATE"] = value ;}
        }


        public bool BLOQ_REP {
            get {return (bool)DataRow["BLOQ_REP"] ;}
            set {DataRow["BLOQ_REP"] = value ;}
        }


        public bool BLOQ_DEP {
            get {return (bool)DataRow["BLOQ_DEP"] ;}
            set {DataRow["BLOQ_DEP"] = value ;}
        }


        /// <summary>
        /// BLOQ_T1 to BLOQ_T13 run as one numbered series here, while BLOQ_T0, BLOQ_T14 and
        /// BLOQ_T15 sit further down. Each is a separate bool column reached only by its literal
        /// name.
        /// </summary>
        public bool BLOQ_T1 {
            get {return (bool)DataRow["BLOQ_T1"] ;}
            set {DataRow["BLOQ_T1"] = value ;}
        }


        public bool BLOQ_T2 {
            get {return (bool)DataRow["BLOQ_T2"] ;}
            set {DataRow["BLOQ_T2"] = value ;}
        }


        public bool BLOQ_T3 {
            get {return (bool)DataRow["BLOQ_T3"] ;}
            set {DataRow["BLOQ_T3"] = value ;}
        }


        public bool BLOQ_T4 {
            get {return (bool)DataRow["BLOQ_T4"] ;}
            set {DataRow["BLOQ_T4"] = value ;}
        }


        public bool BLOQ_T5 {
            get {return (bool)DataRow["BLOQ_T5"] ;}
            set {DataRow["BLOQ_T5"] = value ;}
        }


        public bool BLOQ_T6 {
            get {return (bool)DataRow["BLOQ_T6"] ;}
            set {DataRow["BLOQ_T6"] = value ;}
        }


        public bool BLOQ_T7 {
            get {return (bool)DataRow["BLOQ_T7"] ;}
            set {DataRow["BLOQ_T7"] = value ;}
        }


        public bool BLOQ_T8 {
            get {return (bool)DataRow["BLOQ_T8"] ;}
            set {DataRow["BLOQ_T8"] = value ;}
        }


        public bool BLOQ_T9 {
            get {return (bool)DataRow["BLOQ_T9"] ;}
            set {DataRow["BLOQ_T9"] = value ;}
        }


        public bool BLOQ_T10 {
            get {return (bool)DataRow["BLOQ_T10"] ;}
            set {DataRow["BLOQ_T10"] = value ;}
        }


        public bool BLOQ_T11 {
            get {return (bool)DataRow["BLOQ_T11"] ;}
            set {DataRow["BLOQ_T11"] = value ;}
        }


        public bool BLOQ_T12 {
            get {return (bool)DataRow["BLOQ_T12"] ;}
            set {DataRow["BLOQ_T12"] = value ;}
        }


        /// <summary>
        /// Last of the consecutive T run. The next T-numbered property, BLOQ_T0, comes after the G
        /// series.
        /// </summary>
        public bool BLOQ_T13 {
            get {return (bool)DataRow["BLOQ_T13"] ;}
            set {DataRow["BLOQ_T13"] = value ;}
        }


        /// <summary>
        /// BLOQ_G1 to BLOQ_G13 form a run here, and BLOQ_G14 through BLOQ_G23 are scattered further
        /// down, so declaration order does not follow the numbers.
        /// </summary>
        public bool BLOQ_G1 {
            get {return (bool)DataRow["BLOQ_G1"] ;}
            set {DataRow["BLOQ_G1"] = value ;}
        }


        public bool BLOQ_G2 {
            get {return (bool)DataRow["BLOQ_G2"] ;}
            set {DataRow["BLOQ_G2"] = value ;}
        }


        public bool BLOQ_G3 {
            get {return (bool)DataRow["BLOQ_G3"] ;}
            set {DataRow["BLOQ_G3"] = value ;}
        }


        public bool BLOQ_G4 {
            get {return (bool)DataRow["BLOQ_G4"] ;}
            set {DataRow["BLOQ_G4"] = value ;}
        }


        public bool BLOQ_G5 {
            get {return (bool)DataRow["BLOQ_G5"] ;}
            set {DataRow["BLOQ_G5"] = value ;}
        }


        public bool BLOQ_G6 {
            get {return (bool)DataRow["BLOQ_G6"] ;}
            set {DataRow["BLOQ_G6"] = value ;}
        }


        public bool BLOQ_G7 {
            get {return (bool)DataRow["BLOQ_G7"] ;}
            set {DataRow["BLOQ_G7"] = value ;}
        }


        public bool BLOQ_G8 {
            get {return (bool)DataRow["BLOQ_G8"] ;}
            set {DataRow["BLOQ_G8"] = value ;}
        }


        public bool BLOQ_G9 {
            get {return (bool)DataRow["BLOQ_G9"] ;}
            set {DataRow["BLOQ_G9"] = value ;}
        }


        public bool BLOQ_G10 {
            get {return (bool)DataRow["BLOQ_G10"] ;}
            set {DataRow["BLOQ_G10"] = value ;}
        }


        public bool BLOQ_G11 {
            get {return (bool)DataRow["BLOQ_G11"] ;}
            set {DataRow["BLOQ_G11"] = value ;}
        }


        public bool BLOQ_G12 {
            get {return (bool)DataRow["BLOQ_G12"] ;}
            set {DataRow["BLOQ_G12"] = value ;}
        }


        public bool BLOQ_G13 {
            get {return (bool)DataRow["BLOQ_G13"] ;}
            set {DataRow["BLOQ_G13"] = value ;}
        }


        /// <summary>
        /// BLOQ_T0 and BLOQ_T14 come after the G series, outside the T1 to T13 block, but they
        /// behave exactly like the other bool getters and setters.
        /// </summary>
        public bool BLOQ_T0 {
            get {return (bool)DataRow["BLOQ_T0"] ;}
            set {DataRow["BLOQ_T0"] = value ;}
        }


        public bool BLOQ_T14 {
            get {return (bool)DataRow["BLOQ_T14"] ;}
            set {DataRow["BLOQ_T14"] = value ;}
        }


        /// <summary>
        /// Returns the stored text only. Nothing here loads, checks or decodes what the text points
        /// to.
        /// </summary>
        public string PHOTO {
            get {return (string)DataRow["PHOTO"] ;}
            set {DataRow["PHOTO"] = value ;}
        }


        /// <summary>
        /// TOUCH, like every bool flag, needs a Boolean value in the row. Reading it from a fresh
        /// row with no default throws.
        /// </summary>
        public bool TOUCH {
            get {return (bool)DataRow["TOUCH"] ;}
            set {DataRow["TOUCH"] = value ;}
        }


        public bool BLOQ_TIR {
            get {return (bool)DataRow["BLOQ_TIR"] ;}
            set {DataRow["BLOQ_TIR"] = value ;}
        }


        /// <summary>
        /// TACT_MOD and TACT_VISU are listed with _MOD first, the reverse of the STOCK pair. The
        /// order has no effect, since each column is reached by name.
        /// </summary>
        public bool TACT_MOD {
            get {return (bool)DataRow["TACT_MOD"] ;}
            set {DataRow["TACT_MOD"] = value ;}
        }


        public bool TACT_VISU {
            get {return (bool)DataRow["TACT_VISU"] ;}
            set {DataRow["TACT_VISU"] = value ;}
        }


        /// <summary>
        /// BLOQ_EXP and BLOQ_IMP are separate flags. Setting one leaves the other unchanged.
        /// </summary>
        public bool BLOQ_EXP {
            get {return (bool)DataRow["BLOQ_EXP"] ;}
            set {DataRow["BLOQ_EXP"] = value ;}
        }


        public bool BLOQ_IMP {
            get {return (bool)DataRow["BLOQ_IMP"] ;}
            set {DataRow["BLOQ_IMP"] = value ;}
        }


        /// <summary>
        /// DEST and PROD each get a _MOD and a _VISU column. As with the other pairs, the code ties
        /// neither value to its partner.
        /// </summary>
        public bool DEST_MOD {
            get {return (bool)DataRow["DEST_MOD"] ;}
            set {DataRow["DEST_MOD"] = value ;}
        }


        public bool DEST_VISU {
            get {return (bool)DataRow["DEST_VISU"] ;}
            set {DataRow["DEST_VISU"] = value ;}
        }


        public bool PROD_MOD {
            get {return (bool)DataRow["PROD_MOD"] ;}
            set {DataRow["PROD_MOD"] = value ;}
        }


        public bool PROD_VISU {
            get {return (bool)DataRow["PROD_VISU"] ;}
            set {DataRow["PROD_VISU"] = value ;}
        }


        /// <summary>
        /// A single string column. The property neither splits nor checks the text; it returns
        /// exactly what the row holds.
        /// </summary>
        public string ID_DEPOTS {
            get {return (string)DataRow["ID_DEPOTS"] ;}
            set {DataRow["ID_DEPOTS"] = value ;}
        }


        /// <summary>
        /// Stored as a string rather than a number, so values keep any leading zeros exactly as
        /// written.
        /// </summary>
        public string DEPT {
            get {return (string)DataRow["DEPT"] ;}
            set {DataRow["DEPT"] = value ;}
        }


        /// <summary>
        /// BLOQ_T15 and BLOQ_G14 appear here, away from their series, and still map one-to-one onto
        /// their own columns.
        /// </summary>
        public bool BLOQ_T15 {
            get {return (bool)DataRow["BLOQ_T15"] ;}
            set {DataRow["BLOQ_T15"] = value ;}
        }


        public bool BLOQ_G14 {
            get {return (bool)DataRow["BLOQ_G14"] ;}
            set {DataRow["BLOQ_G14"] = value ;}
        }


        /// <summary>
        /// GESCOM and COMPTA are plain bool columns. This class does not derive them from, or check
        /// them against, the CPTA or RIB properties.
        /// </summary>
        public bool GESCOM {
            get {return (bool)DataRow["GESCOM"] ;}
            set {DataRow["GESCOM"] = value ;}
        }


        public bool COMPTA {
            get {return (bool)DataRow["COMPTA"] ;}
            set {DataRow["COMPTA"] = value ;}
        }


        /// <summary>
        /// CPTA1 to CPTA4 each have a _MOD and a _VISU column, and GEN, ANA and IMM below follow
        /// the same pairing. Each member of a pair is its own column.
        /// </summary>
        public bool CPTA1_MOD {
            get {return (bool)DataRow["CPTA1_MOD"] ;}
            set {DataRow["CPTA1_MOD"] = value ;}
        }


        public bool CPTA1_VISU {
            get {return (bool)DataRow["CPTA1_VISU"] ;}
            set {DataRow["CPTA1_VISU"] = value ;}
        }


        public bool CPTA2_MOD {
            get {return (bool)DataRow["CPTA2_MOD"] ;}
            set {DataRow["CPTA2_MOD"] = value ;}
        }


        public bool CPTA2_VISU {
            get {return (bool)DataRow["CPTA2_VISU"] ;}
            set {DataRow["CPTA2_VISU"] = value ;}
        }


        public bool CPTA3_MOD {
            get {return (bool)DataRow["CPTA3_MOD"] ;}
            set {DataRow["CPTA3_MOD"] = value ;}
        }


        public bool CPTA3_VISU {
            get {return (bool)DataRow["CPTA3_VISU"] ;}
            set {DataRow["CPTA3_VISU"] = value ;}
        }


        public bool CPTA4_MOD {
            get {return (bool)DataRow["CPTA4_MOD"] ;}
            set {DataRow["CPTA4_MOD"] = value ;}
        }


        public bool CPTA4_VISU {
            get {return (bool)DataRow["CPTA4_VISU"] ;}
            set {DataRow["CPTA4_VISU"] = value ;}
        }


        /// <summary>
        /// The GEN, ANA and IMM pairs close the _MOD/_VISU block. Their ACT_ counterparts appear
        /// later as separate columns ending in M and V.
        /// </summary>
        public bool GEN_MOD {
            get {return (bool)DataRow["GEN_MOD"] ;}
            set {DataRow["GEN_MOD"] = value ;}
        }


        public bool GEN_VISU {
            get {return (bool)DataRow["GEN_VISU"] ;}
            set {DataRow["GEN_VISU"] = value ;}
        }


        public bool ANA_MOD {
            get {return (bool)DataRow["ANA_MOD"] ;}
            set {DataRow["ANA_MOD"] = value ;}
        }


        public bool ANA_VISU {
            get {return (bool)DataRow["ANA_VISU"] ;}
            set {DataRow["ANA_VISU"] = value ;}
        }


        public bool IMM_MOD {
            get {return (bool)DataRow["IMM_MOD"] ;}
            set {DataRow["IMM_MOD"] = value ;}
        }


        public bool IMM_VISU {
            get {return (bool)DataRow["IMM_VISU"] ;}
            set {DataRow["IMM_VISU"] = value ;}
        }


        /// <summary>
        /// BLOQ_C1 to BLOQ_C8 are consecutive here, while BLOQ_C9 appears much later, next to
        /// BUDG_TOT.
        /// </summary>
        public bool BLOQ_C1 {
            get {return (bool)DataRow["BLOQ_C1"] ;}
            set {DataRow["BLOQ_C1"] = value ;}
        }


        public bool BLOQ_C2 {
            get {return (bool)DataRow["BLOQ_C2"] ;}
            set {DataRow["BLOQ_C2"] = value ;}
        }


        public bool BLOQ_C3 {
            get {return (bool)DataRow["BLOQ_C3"] ;}
            set {DataRow["BLOQ_C3"] = value ;}
        }


        public bool BLOQ_C4 {
            get {return (bool)DataRow["BLOQ_C4"] ;}
            set {DataRow["BLOQ_C4"] = value ;}
        }


        public bool BLOQ_C5 {
            get {return (bool)DataRow["BLOQ_C5"] ;}
            set {DataRow["BLOQ_C5"] = value ;}
        }


        public bool BLOQ_C6 {
            get {return (bool)DataRow["BLOQ_C6"] ;}
            set {DataRow["BLOQ_C6"] = value ;}
        }


        public bool BLOQ_C7 {
            get {return (bool)DataRow["BLOQ_C7"] ;}
            set {DataRow["BLOQ_C7"] = value ;}
        }


        public bool BLOQ_C8 {
            get {return (bool)DataRow["BLOQ_C8"] ;}
            set {DataRow["BLOQ_C8"] = value ;}
        }


        /// <summary>
        /// FRXPROTECT and BLOQ_MODTD are independent bool columns with the same unboxing rules as
        /// the other flags.
        /// </summary>
        public bool FRXPROTECT {
            get {return (bool)DataRow["FRXPROTECT"] ;}
            set {DataRow["FRXPROTECT"] = value ;}
        }


        public bool BLOQ_MODTD {
            get {return (bool)DataRow["BLOQ_MODTD"] ;}
            set {DataRow["BLOQ_MODTD"] = value ;}
        }


        /// <summary>
        /// The URL is kept as raw text. The property does not parse or check it, so an empty or
        /// malformed value comes back unchanged.
        /// </summary>
        public string AIDE_URL {
            get {return (string)DataRow["AIDE_URL"] ;}
            set {DataRow["AIDE_URL"] = value ;}
        }


        /// <summary>
        /// Unboxed as Byte, so the column must store System.Byte. A boxed Int32 or Int16 such as 2
        /// throws InvalidCastException on read.
        /// </summary>
        public byte AIDE_TYPE {
            get {return (byte)DataRow["AIDE_TYPE"] ;}
            // The byte parameter limits written values to 0 through 255 before they reach the row.
            set {DataRow["AIDE_TYPE"] = value ;}
        }


        /// <summary>
        /// BLOQ_TD0 to BLOQ_TD3 are a short four-column series, separate from BLOQ_MODTD above.
        /// </summary>
        public bool BLOQ_TD0 {
            get {return (bool)DataRow["BLOQ_TD0"] ;}
            set {DataRow["BLOQ_TD0"] = value ;}
        }


        public bool BLOQ_TD1 {
            get {return (bool)DataRow["BLOQ_TD1"] ;}
            set {DataRow["BLOQ_TD1"] = value ;}
        }


        public bool BLOQ_TD2 {
            get {return (bool)DataRow["BLOQ_TD2"] ;}
            set {DataRow["BLOQ_TD2"] = value ;}
        }


        public bool BLOQ_TD3 {
            get {return (bool)DataRow["BLOQ_TD3"] ;}
            set {DataRow["BLOQ_TD3"] = value ;}
        }


        /// <summary>
        /// Another ID_ string read as stored. Its content is not split or resolved here.
        /// </summary>
        public string ID_GROUPES {
            get {return (string)DataRow["ID_GROUPES"] ;}
            set {DataRow["ID_GROUPES"] = value ;}
        }


        /// <summary>
        /// CRM_NOM and CRM_MAIL are string columns read as they are stored. Neither is validated by
        /// this property.
        /// </summary>
        public string CRM_NOM {
            get {return (string)DataRow["CRM_NOM"] ;}
            set {DataRow["CRM_NOM"] = value ;}
        }


        public string CRM_MAIL {
            get {return (string)DataRow["CRM_MAIL"] ;}
            set {DataRow["CRM_MAIL"] = value ;}
        }


        /// <summary>
        /// LOOK_NOM and LOOK_EID come in pairs here for the numbers 9, 10 and 13. Each name in a
        /// pair is its own string column.
        /// </summary>
        public string LOOK_NOM9 {
            get {return (string)DataRow["LOOK_NOM9"] ;}
            set {DataRow["LOOK_NOM9"] = value ;}
        }


        public string LOOK_EID9 {
            get {return (string)DataRow["LOOK_EID9"] ;}
            set {DataRow["LOOK_EID9"] = value ;}
        }


        public string LOOK_NOM10 {
            get {return (string)DataRow["LOOK_NOM10"] ;}
            set {DataRow["LOOK_NOM10"] = value ;}
        }


        public string LOOK_EID10 {
            get {return (string)DataRow["LOOK_EID10"] ;}
            set {DataRow["LOOK_EID10"] = value ;}
        }


        public string LOOK_NOM13 {
            get {return (string)DataRow["LOOK_NOM13"] ;}
            set {DataRow["LOOK_NOM13"] = value ;}
        }


        public string LOOK_EID13 {
            get {return (string)DataRow["LOOK_EID13"] ;}
            set {DataRow["LOOK_EID13"] = value ;}
        }


        /// <summary>
        /// XLEAD_MOD and XLEAD_VISU repeat the _MOD/_VISU pattern. ACT_XLEADM and ACT_XLEADV
        /// further down are different columns.
        /// </summary>
        public bool XLEAD_MOD {
            get {return (bool)DataRow["XLEAD_MOD"] ;}
            set {DataRow["XLEAD_MOD"] = value ;}
        }


        public bool XLEAD_VISU {
            get {return (bool)DataRow["XLEAD_VISU"] ;}
            set {DataRow["XLEAD_VISU"] = value ;}
        }


        /// <summary>
        /// ACT_ flags end in M or V and are separate from the CLI_MOD and CLI_VISU columns above.
        /// Changing one kind leaves the other untouched.
        /// </summary>
        public bool ACT_CLIM {
            get {return (bool)DataRow["ACT_CLIM"] ;}
            set {DataRow["ACT_CLIM"] = value ;}
        }


        public bool ACT_CLIV {
            get {return (bool)DataRow["ACT_CLIV"] ;}
            set {DataRow["ACT_CLIV"] = value ;}
        }


        public bool ACT_DESTM {
            get {return (bool)DataRow["ACT_DESTM"] ;}
            set {DataRow["ACT_DESTM"] = value ;}
        }


        public bool ACT_DESTV {
            get {return (bool)DataRow["ACT_DESTV"] ;}
            set {DataRow["ACT_DESTV"] = value ;}
        }


        public bool ACT_FOUM {
            get {return (bool)DataRow["ACT_FOUM"] ;}
            set {DataRow["ACT_FOUM"] = value ;}
        }


        public bool ACT_FOUV {
            get {return (bool)DataRow["ACT_FOUV"] ;}
            set {DataRow["ACT_FOUV"] = value ;}
        }


        public bool ACT_GENM {
            get {return (bool)DataRow["ACT_GENM"] ;}
            set {DataRow["ACT_GENM"] = value ;}
        }


        public bool ACT_GENV {
            get {return (bool)DataRow["ACT_GENV"] ;}
            set {DataRow["ACT_GENV"] = value ;}
        }


        public bool ACT_ANAM {
            get {return (bool)DataRow["ACT_ANAM"] ;}
            set {DataRow["ACT_ANAM"] = value ;}
        }


        public bool ACT_ANAV {
            get {return (bool)DataRow["ACT_ANAV"] ;}
            set {DataRow["ACT_ANAV"] = value ;}
        }


        public bool ACT_IMMM {
            get {return (bool)DataRow["ACT_IMMM"] ;}
            set {DataRow["ACT_IMMM"] = value ;}
        }


        public bool ACT_IMMV {
            get {return (bool)DataRow["ACT_IMMV"] ;}
            set {DataRow["ACT_IMMV"] = value ;}
        }


        /// <summary>
        /// ACT_STOCKM and ACT_STOCKV are separate from STOCK_MOD and STOCK_VISU; the class keeps no
        /// link between them.
        /// </summary>
        public bool ACT_STOCKM {
            get {return (bool)DataRow["ACT_STOCKM"] ;}
            set {DataRow["ACT_STOCKM"] = value ;}
        }


        public bool ACT_STOCKV {
            get {return (bool)DataRow["ACT_STOCKV"] ;}
            set {DataRow["ACT_STOCKV"] = value ;}
        }


        public bool ACT_TACTM {
            get {return (bool)DataRow["ACT_TACTM"] ;}
            set {DataRow["ACT_TACTM"] = value ;}
        }


        public bool ACT_TACTV {
            get {return (bool)DataRow["ACT_TACTV"] ;}
            set {DataRow["ACT_TACTV"] = value ;}
        }


        public bool ACT_XLEADM {
            get {return (bool)DataRow["ACT_XLEADM"] ;}
            set {DataRow["ACT_XLEADM"] = value ;}
        }


        public bool ACT_XLEADV {
            get {return (bool)DataRow["ACT_XLEADV"] ;}
            set {DataRow["ACT_XLEADV"] = value ;}
        }


        /// <summary>
        /// ID_DICOS, ID_DROITSM and ID_DROITSV are stored as strings. The properties return the
        /// text only and look nothing up.
        /// </summary>
        public string ID_DICOS {
            get {return (string)DataRow["ID_DICOS"] ;}
            set {DataRow["ID_DICOS"] = value ;}
        }


        public string ID_DROITSM {
            get {return (string)DataRow["ID_DROITSM"] ;}
            set {DataRow["ID_DROITSM"] = value ;}
        }


        public string ID_DROITSV {
            get {return (string)DataRow["ID_DROITSV"] ;}
            set {DataRow["ID_DROITSV"] = value ;}
        }


        public string CRM_SIGNAT {
            get {return (string)DataRow["CRM_SIGNAT"] ;}
            set {DataRow["CRM_SIGNAT"] = value ;}
        }


        /// <summary>
        /// CRM_ALARM is a bool column and CRM_WAV a string column beside it. The code does not tie
        /// one to the other.
        /// </summary>
        public bool CRM_ALARM {
            get {return (bool)DataRow["CRM_ALARM"] ;}
            set {DataRow["CRM_ALARM"] = value ;}
        }


        public string CRM_WAV {
            get {return (string)DataRow["CRM_WAV"] ;}
            set {DataRow["CRM_WAV"] = value ;}
        }


        /// <summary>
        /// LIBRE1 to LIBRE9 are plain string columns. A DBNull in any of them throws on read, like
        /// the other string getters.
        /// </summary>
        public string LIBRE1 {
            get {return (string)DataRow["LIBRE1"] ;}
            set {DataRow["LIBRE1"] = value ;}
        }


        public string LIBRE2 {
            get {return (string)DataRow["LIBRE2"] ;}
            set {DataRow["LIBRE2"] = value ;}
        }


        public string LIBRE3 {
            get {return (string)DataRow["LIBRE3"] ;}
            set {DataRow["LIBRE3"] = value ;}
        }


        public string LIBRE4 {
            get {return (string)DataRow["LIBRE4"] ;}
            set {DataRow["LIBRE4"] = value ;}
        }


        public string LIBRE5 {
            get {return (string)DataRow["LIBRE5"] ;}
            set {DataRow["LIBRE5"] = value ;}
        }


        public string LIBRE6 {
            get {return (string)DataRow["LIBRE6"] ;}
            set {DataRow["LIBRE6"] = value ;}
        }


        public string LIBRE7 {
            get {return (string)DataRow["LIBRE7"] ;}
            set {DataRow["LIBRE7"] = value ;}
        }


        public string LIBRE8 {
            get {return (string)DataRow["LIBRE8"] ;}
            set {DataRow["LIBRE8"] = value ;}
        }


        public string LIBRE9 {
            get {return (string)DataRow["LIBRE9"] ;}
            set {DataRow["LIBRE9"] = value ;}
        }


        /// <summary>
        /// BLOQ_C9 belongs to the C series declared earlier but is kept separate here. It is still
        /// reached only by its own name.
        /// </summary>
        public bool BLOQ_C9 {
            get {return (bool)DataRow["BLOQ_C9"] ;}
            set {DataRow["BLOQ_C9"] = value ;}
        }


        /// <summary>
        /// Read as a string, so no number parsing happens here; callers get the raw text.
        /// </summary>
        public string BUDG_TOT {
            get {return (string)DataRow["BUDG_TOT"] ;}
            set {DataRow["BUDG_TOT"] = value ;}
        }


        /// <summary>
        /// BLOQ_MAIL, BLOQ_BACK, BLOQ_EMIT and BLOQ_RECEI are four independent flags. Each one is
        /// read and written separately.
        /// </summary>
        public bool BLOQ_MAIL {
            get {return (bool)DataRow["BLOQ_MAIL"] ;}
            set {DataRow["BLOQ_MAIL"] = value ;}
        }


        public bool BLOQ_BACK {
            get {return (bool)DataRow["BLOQ_BACK"] ;}
            set {DataRow["BLOQ_BACK"] = value ;}
        }


        public bool BLOQ_EMIT {
            get {return (bool)DataRow["BLOQ_EMIT"] ;}
            set {DataRow["BLOQ_EMIT"] = value ;}
        }


        public bool BLOQ_RECEI {
            get {return (bool)DataRow["BLOQ_RECEI"] ;}
            set {DataRow["BLOQ_RECEI"] = value ;}
        }


        /// <summary>
        /// RIB_GESCOM, RIB_CPTA and RIB_CRM are three string columns. The code does not copy or
        /// check one against another.
        /// </summary>
        public string RIB_GESCOM {
            get {return (string)DataRow["RIB_GESCOM"] ;}
            set {DataRow["RIB_GESCOM"] = value ;}
        }


        public string RIB_CPTA {
            get {return (string)DataRow["RIB_CPTA"] ;}
            set {DataRow["RIB_CPTA"] = value ;}
        }


        public string RIB_CRM {
            get {return (string)DataRow["RIB_CRM"] ;}
            set {DataRow["RIB_CRM"] = value ;}
        }


        public bool PREST_GUI {
            get {return (bool)DataRow["PREST_GUI"] ;}
            set {DataRow["PREST_GUI"] = value ;}
        }


        /// <summary>
        /// The property returns the ID text without resolving it. PREST_GUI and BLOQ_GPRES around
        /// it are unrelated bool columns.
        /// </summary>
        public string ID_YPREST {
            get {return (string)DataRow["ID_YPREST"] ;}
            set {DataRow["ID_YPREST"] = value ;}
        }


        public bool BLOQ_GPRES {
            get {return (bool)DataRow["BLOQ_GPRES"] ;}
            set {DataRow["BLOQ_GPRES"] = value ;}
        }


        /// <summary>
        /// BLOQ_P1 to BLOQ_P30 are thirty separate bool columns declared in numeric order.
        /// </summary>
        public bool BLOQ_P1 {
            get {return (bool)DataRow["BLOQ_P1"] ;}
            set {DataRow["BLOQ_P1"] = value ;}
        }


        public bool BLOQ_P2 {
            get {return (bool)DataRow["BLOQ_P2"] ;}
            set {DataRow["BLOQ_P2"] = value ;}
        }


        public bool BLOQ_P3 {
            get {return (bool)DataRow["BLOQ_P3"] ;}
            set {DataRow["BLOQ_P3"] = value ;}
        }


        public bool BLOQ_P4 {
            get {return (bool)DataRow["BLOQ_P4"] ;}
            set {DataRow["BLOQ_P4"] = value ;}
        }


        public bool BLOQ_P5 {
            get {return (bool)DataRow["BLOQ_P5"] ;}
            set {DataRow["BLOQ_P5"] = value ;}
        }


        public bool BLOQ_P6 {
            get {return (bool)DataRow["BLOQ_P6"] ;}
            set {DataRow["BLOQ_P6"] = value ;}
        }


        public bool BLOQ_P7 {
            get {return (bool)DataRow["BLOQ_P7"] ;}
            set {DataRow["BLOQ_P7"] = value ;}
        }


        public bool BLOQ_P8 {
            get {return (bool)DataRow["BLOQ_P8"] ;}
            set {DataRow["BLOQ_P8"] = value ;}
        }


        public bool BLOQ_P9 {
            get {return (bool)DataRow["BLOQ_P9"] ;}
            set {DataRow["BLOQ_P9"] = value ;}
        }


        public bool BLOQ_P10 {
            get {return (bool)DataRow["BLOQ_P10"] ;}
            set {DataRow["BLOQ_P10"] = value ;}
        }


        public bool BLOQ_P11 {
            get {return (bool)DataRow["BLOQ_P11"] ;}
            set {DataRow["BLOQ_P11"] = value ;}
        }


        public bool BLOQ_P12 {
            get {return (bool)DataRow["BLOQ_P12"] ;}
            set {DataRow["BLOQ_P12"] = value ;}
        }


        public bool BLOQ_P13 {
            get {return (bool)DataRow["BLOQ_P13"] ;}
            set {DataRow["BLOQ_P13"] = value ;}
        }


        public bool BLOQ_P14 {
            get {return (bool)DataRow["BLOQ_P14"] ;}
            set {DataRow["BLOQ_P14"] = value ;}
        }


        public bool BLOQ_P15 {
            get {return (bool)DataRow["BLOQ_P15"] ;}
            set {DataRow["BLOQ_P15"] = value ;}
        }


        public bool BLOQ_P16 {
            get {return (bool)DataRow["BLOQ_P16"] ;}
            set {DataRow["BLOQ_P16"] = value ;}
        }


        public bool BLOQ_P17 {
            get {return (bool)DataRow["BLOQ_P17"] ;}
            set {DataRow["BLOQ_P17"] = value ;}
        }


        public bool BLOQ_P18 {
            get {return (bool)DataRow["BLOQ_P18"] ;}
            set {DataRow["BLOQ_P18"] = value ;}
        }


        public bool BLOQ_P19 {
            get {return (bool)DataRow["BLOQ_P19"] ;}
            set {DataRow["BLOQ_P19"] = value ;}
        }


        public bool BLOQ_P20 {
            get {return (bool)DataRow["BLOQ_P20"] ;}
            set {DataRow["BLOQ_P20"] = value ;}
        }


        public bool BLOQ_P21 {
            get {return (bool)DataRow["BLOQ_P21"] ;}
            set {DataRow["BLOQ_P21"] = value ;}
        }


        public bool BLOQ_P22 {
            get {return (bool)DataRow["BLOQ_P22"] ;}
            set {DataRow["BLOQ_P22"] = value ;}
        }


        public bool BLOQ_P23 {
            get {return (bool)DataRow["BLOQ_P23"] ;}
            set {DataRow["BLOQ_P23"] = value ;}
        }


        public bool BLOQ_P24 {
            get {return (bool)DataRow["BLOQ_P24"] ;}
            set {DataRow["BLOQ_P24"] = value ;}
        }


        public bool BLOQ_P25 {
            get {return (bool)DataRow["BLOQ_P25"] ;}
            set {DataRow["BLOQ_P25"] = value ;}
        }


        public bool BLOQ_P26 {
            get {return (bool)DataRow["BLOQ_P26"] ;}
            set {DataRow["BLOQ_P26"] = value ;}
        }


        public bool BLOQ_P27 {
            get {return (bool)DataRow["BLOQ_P27"] ;}
            set {DataRow["BLOQ_P27"] = value ;}
        }


        public bool BLOQ_P28 {
            get {return (bool)DataRow["BLOQ_P28"] ;}
            set {DataRow["BLOQ_P28"] = value ;}
        }


        public bool BLOQ_P29 {
            get {return (bool)DataRow["BLOQ_P29"] ;}
            set {DataRow["BLOQ_P29"] = value ;}
        }


        public bool BLOQ_P30 {
            get {return (bool)DataRow["BLOQ_P30"] ;}
            set {DataRow["BLOQ_P30"] = value ;}
        }


        /// <summary>
        /// BLOQ_RIB and BLOQ_PWD are plain flags. This class does not act on them itself.
        /// </summary>
        public bool BLOQ_RIB {
            get {return (bool)DataRow["BLOQ_RIB"] ;}
            set {DataRow["BLOQ_RIB"] = value ;}
        }


        public bool BLOQ_PWD {
            get {return (bool)DataRow["BLOQ_PWD"] ;}
            set {DataRow["BLOQ_PWD"] = value ;}
        }


        /// <summary>
        /// RIB_CUSTOM is a fourth RIB_ string, separate from the three declared earlier.
        /// </summary>
        public string RIB_CUSTOM {
            get {return (string)DataRow["RIB_CUSTOM"] ;}
            set {DataRow["RIB_CUSTOM"] = value ;}
        }


        public bool SUPPORT {
            get {return (bool)DataRow["SUPPORT"] ;}
            set {DataRow["SUPPORT"] = value ;}
        }


        public bool BLOQ_CH_PL {
            get {return (bool)DataRow["BLOQ_CH_PL"] ;}
            set {DataRow["BLOQ_CH_PL"] = value ;}
        }


        /// <summary>
        /// Returned as stored text. Nothing in this property checks or decodes it.
        /// </summary>
        public string LICENCE {
            get {return (string)DataRow["LICENCE"] ;}
            set {DataRow["LICENCE"] = value ;}
        }


        /// <summary>
        /// Only a bool column. This property formats and parses no dates itself.
        /// </summary>
        public bool DATE_MDY {
            get {return (bool)DataRow["DATE_MDY"] ;}
            set {DataRow["DATE_MDY"] = value ;}
        }


        public bool YPREST_MOD {
            get {return (bool)DataRow["YPREST_MOD"] ;}
            set {DataRow["YPREST_MOD"] = value ;}
        }


        /// <summary>
        /// This property is named YPRES_VISU, while its partner is YPREST_MOD. Both the property
        /// and the column key use that exact spelling, so a lookup built from YPREST_VISU would not
        /// reach this column.
        /// </summary>
        public bool YPRES_VISU {
            get {return (bool)DataRow["YPRES_VISU"] ;}
            set {DataRow["YPRES_VISU"] = value ;}
        }


        public bool ACT_YPRESM {
            get {return (bool)DataRow["ACT_YPRESM"] ;}
            set {DataRow["ACT_YPRESM"] = value ;}
        }


        public bool ACT_YPRESV {
            get {return (bool)DataRow["ACT_YPRESV"] ;}
            set {DataRow["ACT_YPRESV"] = value ;}
        }


        /// <summary>
        /// PROJ_MOD, PROJ_VISU, ACT_PROJM and ACT_PROJV are four separate columns with no code
        /// linking them.
        /// </summary>
        public bool PROJ_MOD {
            get {return (bool)DataRow["PROJ_MOD"] ;}
            set {DataRow["PROJ_MOD"] = value ;}
        }


        public bool PROJ_VISU {
            get {return (bool)DataRow["PROJ_VISU"] ;}
            set {DataRow["PROJ_VISU"] = value ;}
        }


        public bool ACT_PROJM {
            get {return (bool)DataRow["ACT_PROJM"] ;}
            set {DataRow["ACT_PROJM"] = value ;}
        }


        public bool ACT_PROJV {
            get {return (bool)DataRow["ACT_PROJV"] ;}
            set {DataRow["ACT_PROJV"] = value ;}
        }


        public bool BLOQ_RESET {
            get {return (bool)DataRow["BLOQ_RESET"] ;}
            set {DataRow["BLOQ_RESET"] = value ;}
        }


        /// <summary>
        /// BLOQ_FILMA, BLOQ_FILDA and BLOQ_FILOT start a FIL group that continues with BLOQ_FILAS
        /// here and BLOQ_FILDI much later.
        /// </summary>
        public bool BLOQ_FILMA {
            get {return (bool)DataRow["BLOQ_FILMA"] ;}
            set {DataRow["BLOQ_FILMA"] = value ;}
        }


        public bool BLOQ_FILDA {
            get {return (bool)DataRow["BLOQ_FILDA"] ;}
            set {DataRow["BLOQ_FILDA"] = value ;}
        }


        public bool BLOQ_FILOT {
            get {return (bool)DataRow["BLOQ_FILOT"] ;}
            set {DataRow["BLOQ_FILOT"] = value ;}
        }


        /// <summary>
        /// BLOQ_IV0, BLOQ_IV1 and BLOQ_MODIV are independent flags, following the same layout as
        /// the TD columns and BLOQ_MODTD.
        /// </summary>
        public bool BLOQ_IV0 {
            get {return (bool)DataRow["BLOQ_IV0"] ;}
            set {DataRow["BLOQ_IV0"] = value ;}
        }


        public bool BLOQ_IV1 {
            get {return (bool)DataRow["BLOQ_IV1"] ;}
            set {DataRow["BLOQ_IV1"] = value ;}
        }


        public bool BLOQ_MODIV {
            get {return (bool)DataRow["BLOQ_MODIV"] ;}
            set {DataRow["BLOQ_MODIV"] = value ;}
        }


        public bool BLOQ_FILAS {
            get {return (bool)DataRow["BLOQ_FILAS"] ;}
            set {DataRow["BLOQ_FILAS"] = value ;}
        }


        public bool BLOQ_DELFA {
            get {return (bool)DataRow["BLOQ_DELFA"] ;}
            set {DataRow["BLOQ_DELFA"] = value ;}
        }


        public bool BLOQ_WIDG {
            get {return (bool)DataRow["BLOQ_WIDG"] ;}
            set {DataRow["BLOQ_WIDG"] = value ;}
        }


        /// <summary>
        /// WIDGETS is raw text, separate from the BLOQ_WIDG flag just above. The property neither
        /// parses it nor checks it against that flag.
        /// </summary>
        public string WIDGETS {
            get {return (string)DataRow["WIDGETS"] ;}
            set {DataRow["WIDGETS"] = value ;}
        }


        public bool BLOQ_G15 {
            get {return (bool)DataRow["BLOQ_G15"] ;}
            set {DataRow["BLOQ_G15"] = value ;}
        }


        public bool BLOQ_G16 {
            get {return (bool)DataRow["BLOQ_G16"] ;}
            set {DataRow["BLOQ_G16"] = value ;}
        }


        public bool BLOQ_G17 {
            get {return (bool)DataRow["BLOQ_G17"] ;}
            set {DataRow["BLOQ_G17"] = value ;}
        }


        public bool BLOQ_SSOMM {
            get {return (bool)DataRow["BLOQ_SSOMM"] ;}
            set {DataRow["BLOQ_SSOMM"] = value ;}
        }


        /// <summary>
        /// TIMER_CAL and TIMER_TASK are unboxed as Int16 like NIVEAU, so their columns must store
        /// Int16 and must not be DBNull when read.
        /// </summary>
        public short TIMER_CAL {
            get {return (short)DataRow["TIMER_CAL"] ;}
            set {DataRow["TIMER_CAL"] = value ;}
        }


        public short TIMER_TASK {
            get {return (short)DataRow["TIMER_TASK"] ;}
            set {DataRow["TIMER_TASK"] = value ;}
        }


        public bool BLOQ_G18 {
            get {return (bool)DataRow["BLOQ_G18"] ;}
            set {DataRow["BLOQ_G18"] = value ;}
        }


        public bool BLOQ_G19 {
            get {return (bool)DataRow["BLOQ_G19"] ;}
            set {DataRow["BLOQ_G19"] = value ;}
        }


        /// <summary>
        /// Also an Int16 column. A stored Int32 such as 5 throws InvalidCastException on read
        /// instead of being narrowed.
        /// </summary>
        public short CASHIERID {
            get {return (short)DataRow["CASHIERID"] ;}
            set {DataRow["CASHIERID"] = value ;}
        }


        /// <summary>
        /// BROWSERS is returned exactly as stored. Any structure inside the text is left to the
        /// caller.
        /// </summary>
        public string BROWSERS {
            get {return (string)DataRow["BROWSERS"] ;}
            set {DataRow["BROWSERS"] = value ;}
        }


        public bool BLOQ_G20 {
            get {return (bool)DataRow["BLOQ_G20"] ;}
            set {DataRow["BLOQ_G20"] = value ;}
        }


        public bool SOMMEIL {
            get {return (bool)DataRow["SOMMEIL"] ;}
            set {DataRow["SOMMEIL"] = value ;}
        }


        /// <summary>
        /// ID_TEMPLAT is one more ID_ string. The property does no lookup of its own.
        /// </summary>
        public string ID_TEMPLAT {
            get {return (string)DataRow["ID_TEMPLAT"] ;}
            set {DataRow["ID_TEMPLAT"] = value ;}
        }


        public bool BLOQ_G21 {
            get {return (bool)DataRow["BLOQ_G21"] ;}
            set {DataRow["BLOQ_G21"] = value ;}
        }


        public bool BLOQ_FILDI {
            get {return (bool)DataRow["BLOQ_FILDI"] ;}
            set {DataRow["BLOQ_FILDI"] = value ;}
        }


        public bool BLOQ_G22 {
            get {return (bool)DataRow["BLOQ_G22"] ;}
            set {DataRow["BLOQ_G22"] = value ;}
        }


        public bool BLOQ_G23 {
            get {return (bool)DataRow["BLOQ_G23"] ;}
            set {DataRow["BLOQ_G23"] = value ;}
        }


        /// <summary>
        /// Last mapped column. Like every bool getter here, it fails on DBNull, so a newly added
        /// column needs a DefaultValue or a stored value before it is read.
        /// </summary>
        public bool AUDIT {
            get {return (bool)DataRow["AUDIT"] ;}
            set {DataRow["AUDIT"] = value ;}
        }


    }
}
