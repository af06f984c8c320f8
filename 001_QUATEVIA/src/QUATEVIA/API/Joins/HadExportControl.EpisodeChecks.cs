/*
 * Holds the per-field consistency checks that compare a stay record against either a unit-stay
 * record or an episode record and build a header for each pair that fails. Every check follows the
 * same shape: key functions that return the Sequence value on each side, a pair constructor that
 * puts the stay in slot a, a predicate that reports a mismatch, and a header builder that labels
 * the failing pair. The episode checks only flag a pair when the stay's Establishment equals the
 * episode's Status, and then compare one stay field with one episode field. Headers take their
 * Kind and Version from the stay side only, so a failure is traced back to the stay rather than
 * the episode. All methods are static and stateless, so they can be called in any order.
 */
using System;

using QUATEVIA.API.PP.COMMUN;
using Outcomes;
using Records;
using Records.Episode;
using Records.UnitStay;

using Utils = QUATEVIA.API.PP.COMMUN.Utils;

namespace QUATEVIA.API.Joins
{
    public partial class HadExportControl : IHadController
    {
        /// <summary>
        /// Puts the stay in slot a and the unit-stay record in slot b. The NoInlining attribute on
        /// this and every other method keeps each one a distinct call in stack traces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, UnitStayRecord> PairWithReference(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasStartDateMismatch(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            // Integer division makes the first test true only for Age from 10000 to 19999: 10234 /
            // 10000 is 1, while 9999 gives 0 and 20000 gives 2. Both dates are then read from the
            // stay itself, so the unit-stay record in slot b does not affect the result.
            return pair.a.Age / 10000 == 1 && pair.a.StartDate != pair.a.EntryDate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildStartDateHeader(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            // Kind and Version copy the stay's Sequence and Age so the failing stay can be
            // identified from the header alone; the title comes from CodeMapper with a code unique
            // to this check.
            var header = new HeaderRecord();
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(834);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForAdmission(StayRecord stay)
        {
            // Key for the stay side of the admission check; with the episode key below, both sides
            // use Sequence, so a stay with Sequence 42 lines up with an episode whose Sequence is
            // 42.
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForAdmission(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForAdmission(StayRecord stay, EpisodeRecord episode)
        {
            // Slot order matters, because every predicate and header builder below reads stay
            // fields from a and episode fields from b.
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasAdmissionMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // The Establishment-Status test gates the date comparison: if they differ, the pair is
            // never a mismatch, however far apart StartDate and AdmissionDate are.
            return pair.a.Establishment == pair.b.Status && pair.a.StartDate != pair.b.AdmissionDate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildAdmissionHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Same layout as the start-date header, with only the title code changed so each check
            // produces its own label.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(846);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForDischarge(StayRecord stay)
        {
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForDischarge(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForDischarge(StayRecord stay, EpisodeRecord episode)
        {
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasDischargeMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // The && operators short-circuit from left to right, so a stay whose EndDate still
            // equals Utils.DATE_FIN_DEFAUT is accepted before Status or DischargeDate are looked
            // at. Otherwise the pair is flagged only when the Establishment-Status gate holds and
            // EndDate differs from DischargeDate.
            return pair.a.EndDate != Utils.DATE_FIN_DEFAUT && pair.a.Establishment == pair.b.Status && pair.a.EndDate != pair.b.DischargeDate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildDischargeHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Kind and Version again come from the stay, even though the date under test came from
            // the episode.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(858);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForOrigin(StayRecord stay)
        {
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForOrigin(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForOrigin(StayRecord stay, EpisodeRecord episode)
        {
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasOriginMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // Compares the stay's MainDiagnosis with the episode's Origin under the usual
            // Establishment-Status gate; equal values or a failed gate both give false.
            return pair.a.Establishment == pair.b.Status && pair.a.MainDiagnosis != pair.b.Origin;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildOriginHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Header for an origin mismatch, keyed to the stay's Sequence and Age like the other
            // checks.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(870);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForDestination(StayRecord stay)
        {
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForDestination(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForDestination(StayRecord stay, EpisodeRecord episode)
        {
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasDestinationMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // Compares LinkedDiagnosis on the stay with Destination on the episode, again only for
            // pairs that pass the Establishment-Status gate.
            return pair.a.Establishment == pair.b.Status && pair.a.LinkedDiagnosis != pair.b.Destination;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildDestinationHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Only the title code differs from the other builders.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(882);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForUnit(StayRecord stay)
        {
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForUnit(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForUnit(StayRecord stay, EpisodeRecord episode)
        {
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasUnitMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // Stay Procedure is compared with episode Unit; a pair whose Establishment and Status
            // differ is never reported here.
            return pair.a.Establishment == pair.b.Status && pair.a.Procedure != pair.b.Unit;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildUnitHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Header for the unit check, carrying the stay's identifying values.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(894);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForMode(StayRecord stay)
        {
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForMode(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForMode(StayRecord stay, EpisodeRecord episode)
        {
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasModeMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // Compares ProcedureCode on the stay with Mode on the episode, gated on Establishment
            // equal to Status like the other episode checks.
            return pair.a.Establishment == pair.b.Status && pair.a.ProcedureCode != pair.b.Mode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildModeHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Header for the mode check, built the same way as the rest.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(906);
            return header;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int StayKeyForActStart(StayRecord stay)
        {
            return stay.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int EpisodeKeyForActStart(EpisodeRecord episode)
        {
            return episode.Sequence;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<StayRecord, EpisodeRecord> PairForActStart(StayRecord stay, EpisodeRecord episode)
        {
            return new JoinedPair<StayRecord, EpisodeRecord>(stay, episode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasActStartMismatch(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            // Unlike the start-date check, which tests the quotient Age / 10000, this tests the
            // remainder: 10001 and 1 both give 1 and pass, 10002 gives 2 and fails. In C# the
            // remainder keeps the sign of Age, so -1 % 10000 is -1 and fails. Only then is
            // ActStartDate compared with AdmissionDate. Age 10001 satisfies both this test and the
            // quotient test.
            return pair.a.Establishment == pair.b.Status && pair.a.Age % 10000 == 1 && pair.a.ActStartDate != pair.b.AdmissionDate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static HeaderRecord BuildActStartHeader(JoinedPair<StayRecord, EpisodeRecord> pair)
        {
            var header = new HeaderRecord();
            // Last header builder; like the others, it returns a new HeaderRecord and does not
            // change the pair.
            header.Kind = pair.a.Sequence;
            header.Version = pair.a.Age;
            header.Title = LocalizedText.CodeMapper.NTJjhhbc7(918);
            return header;
        }
    }
}
