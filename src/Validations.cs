/*
 * Validates Brazilian CNPJ and CPF numbers and checks e-mail and digit-only text. The two registry
 * checks strip non-digits, reject wrong lengths and numbers made of one repeated digit, then
 * recompute both mod-11 check digits from the leading digits and compare them with the last two.
 */
using System;
using System.Text.RegularExpressions;

namespace Talberia
{
  public static class Validations
  {
    public static bool CnpjValid(string cnpj)
    {
      if (string.IsNullOrEmpty(cnpj))
      {
        return false;
      }

      cnpj = cnpj.Trim();
      // Punctuation is ignored, so a formatted number and a bare one give the same result.
      cnpj = Regex.Replace(cnpj, @"[^0-9]", "");

      if (cnpj.Length == 14)
      {
        char unicoDigito = cnpj[0];

        // Splitting on the first digit yields one more piece than its occurrences, so the count
        // equals the length only when every digit is the same. An example is 00000000000000, which
        // the digit arithmetic alone would accept.
        if (cnpj.Split(unicoDigito).Length - 1 == cnpj.Length)
        {
          return false;
        }

        Int32[] v1 = new Int32[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
        Int32[] v2 = new Int32[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

        // Pegar 1° digito verificador:
        string cnpj12 = cnpj.Substring(0, 12);
        int soma = 0;

        for (int i = 0; i < 12; i++)
        {
          soma += int.Parse(cnpj12[i].ToString()) * v1[i];
        }

        // A remainder of 0 or 1 gives check digit 0; any other remainder r gives 11 - r, so a
        // remainder of 7 gives 4.
        int resto = soma % 11;

        if (resto < 2)
        {
          resto = 0;
        }
        else
        {
          resto = 11 - resto;
        }

        string verificador = resto.ToString();
        // The first check digit joins the base, so the second digit is computed over 13 digits
        // with the longer weight table.
        cnpj12 += verificador;

        // Pegar 2° digito verificador:
        soma = 0;

        for (int i = 0; i < 13; i++)
        {
          soma += int.Parse(cnpj12[i].ToString()) * v2[i];
        }

        resto = soma % 11;

        if (resto < 2)
        {
          resto = 0;
        }
        else
        {
          resto = 11 - resto;
        }

        verificador += resto.ToString();

        // Comparing with the end of the stripped number checks both check digits at once.
        return cnpj.EndsWith(verificador);
      }

      return false;
    }

    public static bool CpfValid(string cpf)
    {
      if (string.IsNullOrEmpty(cpf))
      {
        return false;
      }

      cpf = cpf.Trim();
      cpf = Regex.Replace(cpf, @"[^0-9]", "");

      if (cpf.Length == 11)
      {
        char unicoDigito = cpf[0];

        if (cpf.Split(unicoDigito).Length - 1 == cpf.Length)
        {
          return false;
        }

        Int32[] v1 = new Int32[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
        Int32[] v2 = new Int32[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

        // Pegar 1° digito verificador:
        string cpf9 = cpf.Substring(0, 9);
        int soma = 0;
        string digitoVerificador;

        for (int i = 0; i < 9; i++)
        {
          soma += int.Parse(cpf9[i].ToString()) * v1[i];
        }

        int resto = soma % 11;

        if (resto < 2)
        {
          resto = 0;
        }
        else
        {
          resto = 11 - resto;
        }

        digitoVerificador = resto.ToString();
        // The second CPF digit is likewise computed over the nine base digits plus the first check
        // digit.
        cpf9 += digitoVerificador;

        // Pegar 2° digito verificador:
        soma = 0;

        for (int i = 0; i < 10; i++)
        {
          soma += int.Parse(cpf9[i].ToString()) * v2[i];
        }

        resto = soma % 11;

        if (resto < 2)
        {
          resto = 0;
        }
        else
        {
          resto = 11 - resto;
        }

        digitoVerificador += resto.ToString();

        return cpf.EndsWith(digitoVerificador);
      }

      return false;
    }

    public static bool EmailValid(string email)
    {
      // Null or empty text counts as valid; only non-empty text is matched against the pattern.
      if (string.IsNullOrEmpty(email))
      {
        return true;
      }

      // The pattern is anchored, so the whole text must be one address.
      return Regex.Match(email, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$").Success;
    }

    /// <summary>
    /// True only when the text holds nothing but ASCII digits: empty text passes, and signs, spaces
    /// or decimal points fail.
    /// </summary>
    public static bool IntegerValid(string text)
    {
      string toReturn = Regex.Replace(text, @"[^0-9]", "");
      return text.Equals(toReturn);
    }
  }
}
