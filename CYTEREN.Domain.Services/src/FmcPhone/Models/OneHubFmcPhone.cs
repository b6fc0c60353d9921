/*
 * Client-side models of an FMC phone and its time schedules, built from the API's FmcPhone
 * messages. The internal constructor copies the API fields and converts each schedule. The
 * parameterless constructor gives an empty phone with one default schedule. SetNumber and
 * SetEnabled change a value only when it differs and then publish it through a one-item replay
 * subject, so a late subscriber still gets the latest change. Schedules compare by weekday order
 * and time range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Jalvotro.Onehub.Api.V1.Fmcphone;
using Jalvotro.Onehub.Api.V1.Types;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.FmcPhone.Models
{
    public class OneHubFmcPhone : IDisposable
    {
        public static readonly string[] DelayChoices = ["0", "2", "5", "7", "10", "15", "20", "30"];

        /// <summary>
        /// Only SetNumber emits here; assigning Number directly publishes nothing.
        /// </summary>
        public IObservable<string> NumberChanged => _numberChangedSubject.AsObservable();

        public IObservable<bool> EnabledChanged => _enabledChangedSubject.AsObservable();

        public string Id { get; set; }

        public string Number { get; set; }

        public int Delay { get; set; }

        public bool Enabled { get; set; }

        public bool ConfirmByKeypress { get; set; }

        public List<OneHubFmcPhoneSchedule> FmcPhoneSchedules { get; set; }

        /// <summary>
        /// Replays just the last value. Neither constructor emits, so a subscriber gets nothing
        /// until the first real change.
        /// </summary>
        private readonly ReplaySubject<string> _numberChangedSubject = new(1);
        private readonly ReplaySubject<bool> _enabledChangedSubject = new(1);

        internal OneHubFmcPhone(Jalvotro.Onehub.Api.V1.Fmcphone.FmcPhone fmcPhone)
        {
            Id = fmcPhone.FmcPhoneId.Id;
            Number = fmcPhone.Number;
            Delay = fmcPhone.Delay;
            Enabled = fmcPhone.Enabled;
            ConfirmByKeypress = fmcPhone.ConfirmByKeypress;
            // Each API schedule becomes its own OneHubFmcPhoneSchedule in the same order.
            FmcPhoneSchedules = fmcPhone.FmcPhoneSchedules.Select(fmcSchedule => new OneHubFmcPhoneSchedule(fmcSchedule))
                .ToList();
        }

        public OneHubFmcPhone()
        {
            Id = string.Empty;
            Number = string.Empty;
            // new() runs the struct's parameterless constructor, giving every real weekday from
            // 00:00 to 23:59; Delay stays 0 and Enabled false.
            FmcPhoneSchedules = [new()];
        }

        internal void SetNumber(string number)
        {
            // An unchanged number (ordinal string compare) returns early, so subscribers see only
            // real changes.
            if (number == Number)
            {
                return;
            }

            Number = number;
            _numberChangedSubject.OnNext(number);
        }

        internal void SetEnabled(bool enabled)
        {
            // Same early return for an unchanged flag.
            if (enabled == Enabled)
            {
                return;
            }

            Enabled = enabled;
            _enabledChangedSubject.OnNext(enabled);
        }

        public void Dispose()
        {
            _numberChangedSubject?.Dispose();
            _enabledChangedSubject?.Dispose();
        }
    }

    /// <summary>
    /// As a struct, a copy shares the same Weekdays list reference, so changing the list through
    /// one copy shows in the others.
    /// </summary>
    public struct OneHubFmcPhoneSchedule : IEquatable<OneHubFmcPhoneSchedule>
    {
        public List<OneHubDayOfWeek> Weekdays { get; set; }

        public TimeSpan From { get; set; }

        public TimeSpan To { get; set; }

        public OneHubFmcPhoneSchedule()
        {
            Weekdays = [];
            // Unspecified is left out so a new schedule lists only real weekdays.
            Weekdays.AddRange(Enum.GetValues<OneHubDayOfWeek>().Where(weekday => weekday is not OneHubDayOfWeek.Unspecified));
            From = new TimeSpan(0, 0, 0);
            // 23:59, not midnight, marks the end of a full day.
            To = new TimeSpan(23, 59, 0);
        }

        internal OneHubFmcPhoneSchedule(FmcPhoneSchedule fmcPhoneSchedule)
        {
            // Each API weekday is cast by its numeric value.
            Weekdays = fmcPhoneSchedule.Weekday.Select(weekday => (OneHubDayOfWeek)weekday)
                .ToList();
            // Only hours, minutes and seconds are copied from the API times.
            From = new TimeSpan(fmcPhoneSchedule.From.Hours, fmcPhoneSchedule.From.Minutes,
                fmcPhoneSchedule.From.Seconds);
            To = new TimeSpan(fmcPhoneSchedule.To.Hours, fmcPhoneSchedule.To.Minutes, fmcPhoneSchedule.To.Seconds);
        }

        public bool Equals(OneHubFmcPhoneSchedule other)
        {
            // Weekdays are compared in order, so the same days listed in a different order are not
            // equal.
            return Weekdays.SequenceEqual(other.Weekdays) && From.Equals(other.From) && To.Equals(other.To);
        }

        public override bool Equals(object? obj)
        {
            return obj is OneHubFmcPhoneSchedule other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Weekdays, From, To);
        }
    }
}
