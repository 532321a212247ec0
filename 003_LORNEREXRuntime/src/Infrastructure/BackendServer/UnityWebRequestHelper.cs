/*
 * Adds client identification headers to web requests and builds JSON POST and PATCH requests. The
 * client version header is computed on first use and cached for the rest of the run. It comes from
 * Application.version, normalized to four numeric parts. When the version has no fourth part, a
 * build index from a BuildInfo resource fills it in.
 */
using BrabeVo.BuildTracking;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public static class UnityWebRequestHelper
    {
        public const string ClientNameHeader = "X-Client-Name";
        public const string ClientVersionHeader = "X-Client-Version";
        public const string ClientNameValue = "Apiary Defence";

        private static string _cachedClientVersion;

        /// <summary>
        /// FormatClientVersion never returns null, so ??= runs ResolveClientVersion at most once
        /// per run under normal single-threaded use.
        /// </summary>
        public static string ClientVersionValue => _cachedClientVersion ??= ResolveClientVersion();

        /// <summary>
        /// This returns null for a null request. Otherwise it returns the same request, so calls
        /// can be chained.
        /// </summary>
        public static UnityWebRequest AddClientHeaders(this UnityWebRequest request)
        {
            if (request == null)
                return null;

            request.SetRequestHeader(ClientNameHeader, ClientNameValue);
            request.SetRequestHeader(ClientVersionHeader, ClientVersionValue);
            return request;
        }

        public static string ResolveClientVersion()
        {
            return FormatClientVersion(Application.version, LoadBuildIndex());
        }

        public static string FormatClientVersion(string rawVersion, string rawBuildIndex)
        {
            var normalizedVersion = string.IsNullOrWhiteSpace(rawVersion) ? "0.0.0" : rawVersion.Trim();
            if (normalizedVersion.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                normalizedVersion = normalizedVersion.Substring(1);

            var parts = normalizedVersion.Split('.');
            var major = ExtractDigitsOrDefault(parts, 0, "0");
            var minor = ExtractDigitsOrDefault(parts, 1, "0");
            var patch = ExtractDigitsOrDefault(parts, 2, "0");
            var build = ExtractDigitsOrDefault(parts, 3, null);

            if (string.IsNullOrEmpty(build))
            {
                var buildDigits = SanitizeDigits(rawBuildIndex);
                build = string.IsNullOrEmpty(buildDigits) ? "0" : buildDigits;
            }

            return $"{major}.{minor}.{patch}.{build}";
        }

        private static string LoadBuildIndex()
        {
            try
            {
                // The resource is looked up by the name "BuildInfo". A missing asset, an empty
                // index, the value "N/A" or any exception all lead to null, so the caller falls
                // back to "0".
                var buildInfo = Resources.Load<BrabeVo.BuildTracking.BuildInfo>(nameof(BuildInfo));
                if (buildInfo != null && !string.IsNullOrEmpty(buildInfo.Index) && buildInfo.Index != "N/A")
                    return buildInfo.Index;
            }
            catch
            {
            }

            return null;
        }

        private static string ExtractDigitsOrDefault(string[] parts, int index, string fallback)
        {
            // An out-of-range index returns the fallback. This is how a version with fewer than
            // four parts gets its defaults.
            if (parts == null || index < 0 || index >= parts.Length)
                return fallback;

            var digits = SanitizeDigits(parts[index]);
            return string.IsNullOrEmpty(digits) ? fallback : digits;
        }

        /// <summary>
        /// Leading non-digits are skipped, and collection stops at the first non-digit after a
        /// digit. For example, "rc12" gives "12", "3a4" gives "3", and "abc" gives null.
        /// </summary>
        private static string SanitizeDigits(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var builder = new StringBuilder(value.Length);
            foreach (var ch in value)
            {
                if (ch >= '0' && ch <= '9')
                    builder.Append(ch);
                else if (builder.Length > 0)
                    break;
            }

            return builder.Length > 0 ? builder.ToString() : null;
        }

        public static UnityWebRequest PostWithJsonContent(string url, string json)
        {
            var jsonBytes = Encoding.UTF8.GetBytes(json);
            // Put creates a request with a raw byte upload handler. Switching the method sends
            // those exact JSON bytes as POST instead of form-encoding them. A null json throws in
            // GetBytes.
            var post = UnityWebRequest.Put(url, jsonBytes);
            post.method = "POST";
            post.SetRequestHeader("Content-Type", "application/json");
            post.AddClientHeaders();
            return post;
        }

        public static UnityWebRequest PatchWithJsonContent(string url, string json)
        {
            var jsonBytes = Encoding.UTF8.GetBytes(json);
            var post = UnityWebRequest.Put(url, jsonBytes);
            // This is built the same way as the POST helper, but with the PATCH verb.
            post.method = "PATCH";
            post.SetRequestHeader("Content-Type", "application/json");
            post.AddClientHeaders();
            return post;
        }
    }
}
