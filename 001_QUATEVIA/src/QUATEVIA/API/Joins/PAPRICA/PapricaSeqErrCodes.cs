/*
 * Collects string error codes as constants in three numbered blocks, S600–S655, E700–E708 and
 * R800–R805, plus a list that sets three of these codes apart from the rest.
 */
using System.Collections.Generic;

namespace QUATEVIA.API.PP.HAD.PAPRICA
{
    public static class PapricaSeqErrCodes
    {
        /// <summary>
        /// S600 to S606 carry the PB_STA_SEJ_ names, and the S650 block after them carries the
        /// PB_STA_SEQ_ names, so the gap in numbering separates the two groups.
        /// </summary>
        public const string PB_STA_SEJ_IPP = "S600";
        public const string PB_STA_SEJ_DAT_NAISS = "S601";
        public const string PB_STA_SEJ_SEXE = "S602";
        public const string PB_STA_SEJ_DATENT = "S603";
        public const string PB_STA_SEJ_MODENT_PROV = "S604";
        public const string PB_STA_SEJ_DATSOR = "S605";
        public const string PB_STA_SEJ_MODSOR_DEST = "S606";
        public const string PB_STA_SEQ_DAT_DEB_SEQ = "S650";
        public const string PB_STA_SEQ_DAT_FIN_SEQ = "S651";
        public const string PB_STA_SEQ_MPP = "S652";
        public const string PB_STA_SEQ_MPA = "S653";
        public const string PB_STA_SEQ_IK = "S654";
        public const string PB_STA_SEQ_AVQ = "S655";

        /// <summary>
        /// E700 to E708 run as one unbroken sequence under the PB_ENC_ names.
        /// </summary>
        public const string PB_ENC_NUMERO_SEQ = "E700" ;
        public const string PB_ENC_DAT_DEB_SEQ =  "E701" ; 
        public const string PB_ENC_DAT_DEB_PREM_SEQ = "E702" ; 
        public const string PB_ENC_DAT_FIN_DER_SEQ = "E703" ;
        public const string PB_ENC_DAT_FIN_DER_SOUS_SEQ_SEJ = "E704" ;  
        public const string PB_ENC_NUMERO_SOUS_SEQ = "E705" ;
        public const string PB_ENC_DAT_DEB_SOUS_SEQ = "E706" ; 
        public const string PB_ENC_DAT_DEB_PREM_SOUS_SEQ_SEQ = "E707" ; 
        public const string PB_ENC_DAT_FIN_DER_SOUS_SEQ_SEQ = "E708" ; 
        public const string PB_REC_UNI_ID_RPSS = "R800" ;
        public const string PB_REC_UTIL_DER_SOUS_SEQ = "R801" ; 
        public const string PB_REC_ABS_MODSOR_DEST_DER_SOUS_SEQ = "R802" ; 
        /// <summary>
        /// These two keep the R prefix of the block even though their names drop the REC infix.
        /// </summary>
        public const string PB_DAT_SOR_POST_DER_JOUR_PERIODE = "R803" ; 
        public const string PB_DAT_FIN_SEQ_POST_DER_JOUR_PERIODE = "R804" ;
        public const string PB_REC_DER_SOUS_SEQ_DATES = "R805";

        /// <summary>
        /// The list repeats the literal values of PB_ENC_NUMERO_SEQ, PB_ENC_NUMERO_SOUS_SEQ and
        /// PB_REC_UNI_ID_RPSS instead of referring to those constants, so renumbering any of them
        /// needs the same edit here.
        /// </summary>
        public static List<string> LOF_ERR_NON_BLOQ
          = new List<string> { "E700", "E705", "R800" };
    }

}
