using System.Text.RegularExpressions;

namespace Talberia
{
  /// <summary>
  /// 0 = Digit (0 - 9)
  /// 9 = Digit (0 - 9)
  /// # = Digit (0 - 9)
  /// _ = Alpha (a - z or A - Z)
  /// A = Alpha (a - z or A - Z)
  /// Z = Alpha (a - z or A - Z)
  /// ? = Alphanumeric (0-9, a-z or A-Z)
  /// </summary>
  public static class MaskedString
  {
    public static string RenderMask(string unmaskedText, string mask)
    {
      return RenderMask(unmaskedText, mask, false);
    }

    public static string RenderMask(string unmaskedText, string mask, bool renderPartialMask)
    {
      string result = "";

      // We won't render a mask until we have enough chars to fill it. 
      // (this overrides the renderPartialMask property)
      if (!renderPartialMask && (MaskCharCount(mask) != unmaskedText.Length))
      {
        return result;
      }

      // Process the chars
      int maskMatch = 0;
      for (int maskIndex = 0; maskIndex < mask.Length; maskIndex++)
      {
        // In a partial render, literal mask chars after the last consumed input char are not
        // output, so it never ends in a trailing separator; a full render keeps them.
        if (renderPartialMask && (maskMatch >= unmaskedText.Length))
        {
          break;
        }

        if (mask[maskIndex] == '#' || mask[maskIndex] == '9' || mask[maskIndex] == '0' ||
             mask[maskIndex] == '_' || mask[maskIndex] == 'A' || mask[maskIndex] == 'Z' ||
             mask[maskIndex] == '?')
        {
          // these are either required chars, or optional ones waiting to happen
          if (((mask[maskIndex] == '#' || mask[maskIndex] == '9' || mask[maskIndex] == '0') &&
            CheckNumeric(unmaskedText[maskMatch])) ||
            (((mask[maskIndex] == '_' || mask[maskIndex] == 'A' || mask[maskIndex] == 'Z') &&
            CheckAlpha(unmaskedText[maskMatch])) ||
            (mask[maskIndex] == '?' && CheckAlphaNumeric(unmaskedText[maskMatch]))))
          {
            // These are chars we're looking for.  
            result += unmaskedText[maskMatch].ToString();
            maskMatch++;
          }
          else
          {
            // This char doesn't match the mask.
            if (renderPartialMask)
            {
              // We have a partial mask situation, and input that doesn't match the mask is
              // grounds to end (but return what we've generated so far).
              return result;
            }
            else
            {
              // We don't have a partial mask situation, and input that doesn't match the mask breaks everything
              return string.Empty;
            }
          }
        }
        else
        {
          // This mask char isn't a format character, just render it.
          result += mask[maskIndex].ToString();
        }
      }

      return result;
    }

    private static bool CheckNumeric(char c)
    {
      if ((c >= '0') && (c <= '9'))
      {
        return true;
      }

      return false;
    }

    private static bool CheckAlpha(char c)
    {
      if (((c >= 'a') && (c <= 'z')) ||
         ((c >= 'A') && (c <= 'Z')))
      {
        return true;
      }

      return false;
    }

    private static bool CheckAlphaNumeric(char c)
    {
      if (CheckNumeric(c) || CheckAlpha(c))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Applys a Masked list a string. 
    /// </summary>
    /// <param name="unmaskedText">Text without any mask.</param>
    /// <param name="masks">List of masks</param>
    /// <returns>Text with correct mask</returns>
    public static string RenderMask(string unmaskedText, params string[] masks)
    {
      for (int i = 0; i < masks.Length; i++)
      {
        // The first mask whose placeholder count equals the input length is chosen; order masks so
        // the intended one comes first when counts tie.
        if (unmaskedText.Length == MaskCharCount(masks[i]))
        {
          return MaskedString.RenderMask(unmaskedText, masks[i]);
        }
      }

      // nothing matched
      return unmaskedText;
    }

    private static int MaskCharCount(string mask)
    {
      // remove format characters and then get the length
      Regex r = new Regex(@"[^#90_AZ?]");
      // Example: "000.000.000-00" has 11 placeholders.
      return r.Replace(mask, "").Length;
    }

    public static string RemoveMask(string maskedText)
    {
      // A null input is not covered by this check and reaches Regex.Replace.
      if (maskedText == string.Empty)
      {
        return maskedText;
      }
      Regex r = new Regex("[^0-9A-Za-z]");
      return r.Replace(maskedText, "");
    }

    public static string RemoveMask(string maskedText, bool removeAlpha)
    {
      if (maskedText == string.Empty)
      {
        return maskedText;
      }

      Regex r = null;

      if (removeAlpha)
      {
        r = new Regex("[^0-9]");
      }
      else
      {
        r = new Regex("[^0-9A-Za-z]");
      }

      return r.Replace(maskedText, "");
    }
  }
}
