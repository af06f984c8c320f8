/*
 * Supplies the IsExternalInit marker type that init-only setters need on frameworks lacking it;
 * positional records generate such setters. It then declares generic positional records that the
 * two controls' queries use as row and key shapes. Each record's type arguments come from the
 * query that builds it, so one declaration serves several sets of member types.
 */
namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit { }
}

namespace QUATEVIA.API.Joins
{
    // Named forms of the anonymous types the queries project to. As records they compare by
    // value over all members, as anonymous types do, which the GroupBy and Distinct keys need.
    internal record JoinedPair<TA, TB>(TA a, TB b)
    {
        /// <summary>
        /// First and Second are computed from a and b and have no backing field, so equality and
        /// hashing still rest on a and b alone.
        /// </summary>
        public TA First => a;
        public TB Second => b;
    }

    internal record FileLine<T1, T2>(T1 ID, T2 LOF);
    internal record GroupCount<T1, T2>(T1 g, T2 nb);
    internal record ErrorBox<T1>(T1 CODE_ERR);
    internal record KeyedText<T1, T2>(T1 NO_LIG, T2 CODE_ERR);
    internal record Counter<T1>(T1 NO_LIG);

    // HadController
    internal record GroupMax<T1, T2>(T1 NO_SEQ_ENT, T2 NO_SEQ_SOUSEQ_MAX);
    /// <summary>
    /// Members compare one by one with each type's default equality comparer, so two rows are equal
    /// only when all twelve members are.
    /// </summary>
    internal record ExtendedRecord<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(T1 NO_ENTREE, T2 NO_FACT, T3 NO_SEQ_ENT, T4 NO_SEQ_FACT, T5 NO_SEQ_SOUSEQ, T6 IPP, T7 DAT_NAISS, T8 DAT_ENT, T9 MODENT_PROV, T10 DAT_SOR, T11 MODSOR_DEST, T12 DER_SOUS_SEQ);
    internal record CodeLabel<T1, T2>(T1 NO_SEQ_ENT, T2 NO_SEQ);
    internal record CodeGroup<T1, T2, T3>(T1 NO_SEQ_ENT, T2 NO_SEQ, T3 SOUSEQ_MAX);
    internal record FlatRecord<T1, T2, T3, T4, T5, T6, T7, T8>(T1 NO_SEQ_ENT, T2 NO_SEQ, T3 NO_SEQ_SOUSEQ, T4 MPP, T5 MPA, T6 IK, T7 AVQ, T8 DP);
    internal record CombinedRecord<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24>(T1 NO_ENTREE, T2 NO_FACT, T3 NO_SEQ_ENT, T4 NO_SEQ_FACT, T5 NO_SEQ, T6 NO_SOUS_SEQ, T7 NO_SEQ_SOUSEQ, T8 IPP, T9 SEXE, T10 DAT_NAISS, T11 DAT_ENT, T12 MODENT_PROV, T13 DAT_SOR, T14 MODSOR_DEST, T15 DAT_DEB_SEQ, T16 DAT_FIN_SEQ, T17 DAT_DEB_SOUS_SEQ, T18 DAT_FIN_SOUS_SEQ, T19 DER_SOUS_SEQ, T20 MPP, T21 MPA, T22 IK, T23 AVQ, T24 DP);
    /// <summary>
    /// GroupKey, GroupKeyFive and GroupKeySix never equal one another, even on the same values,
    /// because record equality also requires the same runtime type. Member order fixes the order of
    /// the constructor arguments.
    /// </summary>
    internal record GroupKey<T1, T2, T3, T4>(T1 NO_SEQ_ENT, T2 NO_SEQ_FACT, T3 NO_SEQ, T4 NO_SOUS_SEQ);
    internal record GroupKeyFive<T1, T2, T3, T4, T5>(T1 NO_SEQ_ENT, T2 NO_SEQ_FACT, T3 NO_ENTREE, T4 NO_SEQ, T5 NO_SOUS_SEQ);
    internal record GroupKeySix<T1, T2, T3, T4, T5, T6>(T1 NO_SEQ_ENT, T2 NO_SEQ_FACT, T3 NO_SEQ, T4 NO_SOUS_SEQ, T5 NO_ENTREE, T6 NO_FACT);

    // HadExportControl
    internal record Pair<T1, T2>(T1 NO_SEJ, T2 NO_SEQ_SOUSEQ_MAX);
    internal record DossierRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T1 NO_SEJ_HAD, T2 NO_SEJ, T3 NO_SEQ_SOUSEQ, T4 IPP, T5 DAT_NAISS, T6 DAT_ENT, T7 MODENT_PROV, T8 DAT_SOR, T9 MODSOR_DEST, T10 DER_SOUS_SEQ);
    internal record GroupKey2<T1, T2>(T1 NO_SEJ, T2 NO_SEQ);
    internal record GroupMaxRow<T1, T2, T3>(T1 NO_SEJ, T2 NO_SEQ, T3 SOUSEQ_MAX);
    internal record HospitalStayRow<T1, T2, T3, T4, T5, T6, T7, T8>(T1 NO_SEJ, T2 NO_SEQ, T3 NO_SEQ_SOUSEQ, T4 MPP, T5 MPA, T6 IK, T7 AVQ, T8 DP);
    /// <summary>
    /// All twenty-two members are positional, so adding one changes the constructor and every
    /// construction of this row must pass it in its place.
    /// </summary>
    internal record OutcomeRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>(T1 NO_SEJ_HAD, T2 NO_SEJ, T3 NO_SEQ, T4 NO_SOUS_SEQ, T5 NO_SEQ_SOUSEQ, T6 IPP, T7 SEXE, T8 DAT_NAISS, T9 DAT_ENT, T10 MODENT_PROV, T11 DAT_SOR, T12 MODSOR_DEST, T13 DAT_DEB_SEQ, T14 DAT_FIN_SEQ, T15 DAT_DEB_SOUS_SEQ, T16 DAT_FIN_SOUS_SEQ, T17 DER_SOUS_SEQ, T18 MPP, T19 MPA, T20 IK, T21 AVQ, T22 DP);
    internal record GroupKey3<T1, T2, T3, T4, T5>(T1 NO_SEJ, T2 NO_SEQ_SOUSEQ, T3 NO_SEJ_HAD, T4 NO_SEQ, T5 NO_SOUS_SEQ);
    internal record CompositeKey<T1, T2>(T1 NO_SEJ, T2 NO_SEQ_SOUSEQ);
}
