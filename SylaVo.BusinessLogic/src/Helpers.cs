/*
 * Wraps text word by word, starting a new line when adding the next word would go past lineLen.
 * With lineLen 10, "aa bbb cccc" breaks before "cccc". A word longer than lineLen stays whole on
 * its own line.
 */
using System;

namespace SylaVo.BusinessLogic
{
    public static class Helpers
    {
        // Makes the given text wrap around after the given number of characters per line (lineLen)
        public static String GetMultilineText(String text, int lineLen = 40)
        {
            String[] words = text.Split(' ');
            String multilineText = String.Empty;
            String lineText = String.Empty;

            foreach (String w in words)
            {
                if (!String.IsNullOrEmpty(lineText) && ((lineText.Length + w.Length) > lineLen))
                {
                    multilineText += "\n" + lineText;
                    lineText = String.Empty;
                }
                lineText += w + " ";
            }
            multilineText += "\n" + lineText;

            // Removes the leading "\n" written before the first line and the trailing space
            // written after the last word.
            multilineText = multilineText.Trim(new Char[] { ' ', '\n' });
            return multilineText;
        }
    }
}
