/*
 * Immutable success-or-failure wrapper with value equality. A failure carries default(T), and
 * reading Value on it throws InvalidOperationException, so check IsSuccess first.
 */
using System;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Common
{
    public sealed class Result<T> : IEquatable<Result<T>>
    {
        public static Result<T> Success(T value) => new Result<T>(true, value);
        public static Result<T> Failure() => new Result<T>(false, default);

        private readonly T _value;

        public bool IsSuccess { get; }

        public T Value => IsSuccess ? _value :
            throw new InvalidOperationException("Can't get value of unsuccessful result");

        private Result(bool isSuccess, T value)
        {
            IsSuccess = isSuccess;
            _value = value;
        }

        /// <summary>
        /// Two results are equal when both flags and both values match, so any two failures of the
        /// same T are equal.
        /// </summary>
        public bool Equals(Result<T> other) => other is not null &&
                                               (ReferenceEquals(this, other) ||
                                                EqualityComparer<T>.Default.Equals(_value, other._value)
                                                && IsSuccess == other.IsSuccess);

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is Result<T> other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_value, IsSuccess);
        }

        public static bool operator ==(Result<T> left, Result<T> right)
        {
            // Static object.Equals returns true for two nulls and false for a single null before
            // it calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(Result<T> left, Result<T> right)
        {
            return !Equals(left, right);
        }
    }
}
