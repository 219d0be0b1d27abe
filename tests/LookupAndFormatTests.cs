/*
 * Specifies the lookup and formatting helpers. EnumKeyValue maps enum members to key and display
 * value, with fallbacks and errors for bad attributes. UnitConverter picks a unit from a boundary
 * table. MaskedString renders and strips input masks. Validations checks CPF and CNPJ documents,
 * e-mail and integer text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace Talberia.Tests
{
  public enum Cor
  {
    /// <summary>
    /// An empty key marks a member that the display list leaves out.
    /// </summary>
    [EnumKeyValue("", "")] Nenhuma,
    [EnumKeyValue("A", "Azul")] Azul,
    /// <summary>
    /// Without the attribute, the key falls back to the numeric value 2 and the display value to
    /// the member name.
    /// </summary>
    Verde
  }

  public enum ChaveDuplicada { [EnumKeyValue("X", "a")] A, [EnumKeyValue("X", "b")] B }

  /// <summary>
  /// Two members with an empty value cause an error when the list is built.
  /// </summary>
  public enum ValorVazioDuplo { [EnumKeyValue("1", "")] A, [EnumKeyValue("2", "")] B }

  public class EnumKeyValueTests
  {
    [Fact]
    public void LooksUpKeysValuesAndDisplayList()
    {
      Assert.Equal(Cor.Azul, EnumKeyValue.GetEnum<Cor>("A"));
      Assert.Equal(Cor.Verde, EnumKeyValue.GetEnum<Cor>("2"));
      Assert.Equal("A", EnumKeyValue.GetKey(Cor.Azul));
      Assert.Equal("Verde", EnumKeyValue.GetValue(Cor.Verde));

      Assert.Equal(new[] { Pair("A", "Azul"), Pair("2", "Verde") }, EnumKeyValue.GetListValue<Cor>());
      // The placeholder text becomes a first entry with an empty key.
      Assert.Equal(new[] { Pair("", "Selecione"), Pair("A", "Azul"), Pair("2", "Verde") }, EnumKeyValue.GetListValue<Cor>("Selecione"));
    }

    [Fact]
    public void RejectsDuplicateKeysSeveralEmptyValuesAndUnknownKeys()
    {
      // The error for duplicate keys names the problem in its message.
      Assert.Contains("chave duplicada", Assert.Throws<Exception>(() => EnumKeyValue.GetEnum<ChaveDuplicada>("X")).Message);
      Assert.Throws<Exception>(() => EnumKeyValue.GetListValue<ValorVazioDuplo>());
      Assert.Throws<Exception>(() => EnumKeyValue.GetEnum<Cor>("Z"));
      // An unknown key or a null key raises rather than returning a default member.
      Assert.Throws<Exception>(() => EnumKeyValue.GetEnum<Cor>(null));
    }

    private static KeyValuePair<string, string> Pair(string key, string value)
    {
      return new KeyValuePair<string, string>(key, value);
    }
  }

  public class UnitConverterTests
  {
    [Fact]
    public void FormatsAcrossUnits()
    {
      // Invariant culture fixes the decimal point, so the expected strings hold on any machine.
      CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
      // 3 × 1048576 bytes is exactly 3 MB, printed with no decimals.
      Assert.Equal("3 MB", UnitConverter.FormatBytes(3 * 1048576));
      // 90000 ms is 1.5 minutes, and 2 × 86400000 ms is 2 days.
      Assert.Equal("1.5 m", UnitConverter.FormatMilliseconds(90000));
      Assert.Equal("2 d", UnitConverter.FormatMilliseconds(2 * 86400000.0));
      Assert.Equal("2.5 km", UnitConverter.FormatMeters(2500));
      // 999 m stays below the 1000 m boundary, so it is not shown in km.
      Assert.Equal("999 m", UnitConverter.FormatMeters(999));
    }

    [Fact]
    public void PicksTheUnitOnlyAboveItsBoundaryAndKeepsTheSign()
    {
      CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
      Assert.Equal("0 B", UnitConverter.FormatBytes(0));
      // A unit is chosen only above its boundary, so 1024 stays in bytes while 1025 / 1024 =
      // 1.00097… shows as 1.001 KB.
      Assert.Equal("1024 B", UnitConverter.FormatBytes(1024));
      Assert.Equal("1.001 KB", UnitConverter.FormatBytes(1025));
      Assert.Equal("-2 KB", UnitConverter.FormatBytes(-2048));
      // An empty unit table yields an empty string.
      Assert.Equal(string.Empty, UnitConverter.Format(new CustomDictionary<long, string>(), 5, "0"));
    }
  }

  public class MaskedStringTests
  {
    [Fact]
    public void RendersOneOfSeveralMasks()
    {
      Assert.Equal("123.456.789-09", MaskedString.RenderMask("12345678909", "000.000.000-00"));
      Assert.Equal("11.222.333/0001-81", MaskedString.RenderMask("11222333000181", "000.000.000-00", "00.000.000/0000-00"));
      Assert.Equal("123", MaskedString.RenderMask("123", "000.000.000-00", "00.000.000/0000-00"));
      // The A, 9 and ? slots accept the letters, the digit and the x in this input.
      Assert.Equal("AB-1x", MaskedString.RenderMask("AB1x", "AA-9?"));
    }

    [Fact]
    public void PartialRenderStopsAtTheInputOrAtABreakingChar()
    {
      // A partial render stops where the input ends.
      Assert.Equal("123.45", MaskedString.RenderMask("12345", "000.000.000-00", true));
      // The letter A cannot fill a 0 slot, so rendering stops before it.
      Assert.Equal("12", MaskedString.RenderMask("12A", "000.000", true));
      Assert.Equal(string.Empty, MaskedString.RenderMask("12345", "000.000.000-00"));
      // Without partial mode, short input or a non-digit gives an empty string.
      Assert.Equal(string.Empty, MaskedString.RenderMask("1234567890A", "000.000.000-00"));
    }

    [Fact]
    public void RemovesMasks()
    {
      Assert.Equal("12345678909", MaskedString.RemoveMask("123.456.789-09"));
      Assert.Equal("AB12", MaskedString.RemoveMask("AB-12", false));
      // With true only digits are kept, while false keeps letters as well.
      Assert.Equal("12", MaskedString.RemoveMask("AB-12", true));
      Assert.Equal(string.Empty, MaskedString.RemoveMask(string.Empty, true));
    }
  }

  public class ValidationsTests
  {
    [Fact]
    public void ChecksCpfAndCnpjDigits()
    {
      Assert.True(Validations.CpfValid("529.982.247-25"));
      Assert.False(Validations.CpfValid("529.982.247-24"));
      // Surrounding spaces are tolerated.
      Assert.True(Validations.CnpjValid(" 11.222.333/0001-81 "));
      Assert.False(Validations.CnpjValid("11.222.333/0001-18"));
    }

    [Fact]
    public void RejectsRepeatedDigitsWrongLengthsAndEmptyDocuments()
    {
      // Repeated-digit documents are rejected, as are a 10-digit CPF, null and empty input.
      Assert.False(Validations.CpfValid("111.111.111-11"));
      Assert.False(Validations.CnpjValid("00.000.000/0000-00"));
      Assert.False(Validations.CpfValid("5299822472"));
      Assert.False(Validations.CnpjValid(null));
      Assert.False(Validations.CpfValid(string.Empty));
    }

    [Fact]
    public void ChecksEmailAndIntegerText()
    {
      Assert.True(Validations.EmailValid("ana.souza@empresa.com.br"));
      Assert.False(Validations.EmailValid("ana.souza"));
      Assert.False(Validations.EmailValid("ana souza@empresa.com"));
      // An empty e-mail counts as valid.
      Assert.True(Validations.EmailValid(string.Empty));
      Assert.True(Validations.IntegerValid("0123"));
      Assert.False(Validations.IntegerValid("12a"));
      // A minus sign makes the text invalid as an integer.
      Assert.False(Validations.IntegerValid("-1"));
    }
  }
}
