// Every localisation key used by the scripts and by the data assets has text in each
// language, and LocalizeData.Init accepts the table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalizeDataTests : GameTest
    {
        private static readonly GeneralGameManager.LanguageType[] Languages =
        {
            GeneralGameManager.LanguageType.English,
            GeneralGameManager.LanguageType.Japanese,
            GeneralGameManager.LanguageType.Zh_cn,
            GeneralGameManager.LanguageType.Zh_tw,
            GeneralGameManager.LanguageType.Korean,
        };

        // A C# string literal (plain, verbatim or interpolated without holes); group 1 is its text.
        private const string Literal = "\\$?@?\"((?:[^\"\\\\]|\\\\.)*)\"";

        [Fact]
        public void EveryUsedKeyHasTextInEachLanguage()
        {
            new GameObject("gm").AddComponent<GeneralGameManager>();
            var data = Resources.Load<LocalizeData>("LocalizeData");
            Assert.NotNull(data);
            data.Init();

            var scriptKeys = ScriptKeys();
            var assetKeys = AssetKeys();
            // The scripts name over a hundred keys; far fewer means the scan is broken.
            Assert.True(scriptKeys.Count > 100, $"only {scriptKeys.Count} keys found in src/");
            Assert.NotEmpty(assetKeys);

            var missing = new List<string>();
            foreach (var lang in Languages)
            {
                GeneralGameManager.Instance.lang = lang;
                foreach (var key in scriptKeys.Union(assetKeys).OrderBy(k => k, StringComparer.Ordinal))
                {
                    string text = data.GetLocalizedText(key);
                    if (string.IsNullOrEmpty(text) || text == key)
                    {
                        missing.Add($"{lang}: {key}");
                    }
                }
            }
            Assert.Empty(missing);
        }

        // The folder holding src/, found by walking up from the test's output folder.
        private static string RepoRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
                {
                    return dir.FullName;
                }
            }
            throw new DirectoryNotFoundException("No folder above the test output holds src/Game.csproj.");
        }

        // Literal keys in src/*.cs: the first argument of GetLocalizedText and SetLocalizedText, and
        // every literal assigned to a name containing Key or KEY (ItemStatus's ...Key properties,
        // the ...Key fields and the TRASH_KEY constants).
        private static HashSet<string> ScriptKeys()
        {
            var call = new Regex(@"(?:GetLocalizedText|SetLocalizedText)\s*\(\s*" + Literal);
            var assign = new Regex(@"\b\w*(?:Key|KEY)\w*\s*=(?!=)([^;]*);");
            var literal = new Regex(Literal);
            var keys = new HashSet<string>();
            foreach (var file in Directory.GetFiles(Path.Combine(RepoRoot(), "src"), "*.cs"))
            {
                string code = File.ReadAllText(file);
                foreach (Match m in call.Matches(code))
                {
                    keys.Add(m.Groups[1].Value);
                }
                foreach (Match m in assign.Matches(code))
                {
                    foreach (Match l in literal.Matches(m.Groups[1].Value))
                    {
                        if (l.Groups[1].Value.Length > 0) keys.Add(l.Groups[1].Value);
                    }
                }
            }
            return keys;
        }

        // Values of the ...Key fields in the data assets. steamAchievementKey is an achievement's
        // API name, not a text key.
        private static HashSet<string> AssetKeys()
        {
            var keys = new HashSet<string>();
            string root = Path.Combine(RepoRoot(), "src", "Resources");
            foreach (var file in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories))
            {
                if (Path.GetFileName(file) == "LocalizeData.json") continue;
                CollectKeys(JsonNode.Parse(File.ReadAllText(file)), keys);
            }
            return keys;
        }

        private static void CollectKeys(JsonNode node, HashSet<string> keys)
        {
            if (node is JsonObject obj)
            {
                foreach (var pair in obj)
                {
                    if (pair.Key.EndsWith("Key", StringComparison.Ordinal) && pair.Key != "steamAchievementKey"
                        && pair.Value is JsonValue v && v.TryGetValue(out string s) && s.Length > 0)
                    {
                        keys.Add(s);
                    }
                    CollectKeys(pair.Value, keys);
                }
            }
            else if (node is JsonArray arr)
            {
                foreach (var item in arr)
                {
                    CollectKeys(item, keys);
                }
            }
        }
    }
}
