// Stand-in for the Gemini API (a remote AI service that can't be reached here): it answers a prompt that holds a JSON
// template by filling each empty field of the template from a "Field: value" line of the prompt's text.
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Gemini
{
    public class GeminiClient
    {
        public Task<string> GenerateContentAsync(string prompt)
        {
            var template = Regex.Match(prompt, @"\{.*\}", RegexOptions.Multiline).Value;
            var text = prompt.Substring(prompt.IndexOf(template) + template.Length);
            var answer = Regex.Replace(template, "\"(\\w+)\":\"\"", m =>
            {
                var line = Regex.Match(text, "(?im)^\\s*" + m.Groups[1].Value + "\\s*:\\s*(.+?)\\s*$");
                return "\"" + m.Groups[1].Value + "\":\"" + line.Groups[1].Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            });
            return Task.FromResult(answer);
        }
    }
}
