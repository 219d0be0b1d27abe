/*
 * Specifies TagManager.Convert. It replaces each {group.property} tag in place, with an optional
 * format after @. The group is found by name among the registered ClassInfo entries. Unknown
 * groups and properties raise TagManagerException, and malformed tags raise
 * TagManagerFormatException. Null instances or values produce empty text.
 */
using System;
using System.Globalization;
using System.Text;
using Talberia.TagManagement;
using Xunit;

namespace Talberia.Tests
{
  public class Cliente { public string Nome { get; set; } }

  public class Venda { public DateTime Data { get; set; } public int Numero { get; set; } }

  public class TagManagerTests
  {
    private static string Convert(string template, Cliente cliente = null)
    {
      // Invariant culture fixes the date separator in the expected text.
      CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
      var text = new StringBuilder(template);
      TagManager.Convert(text, new ClassInfoCollection
      {
        new ClassInfo("cliente", typeof(Cliente), cliente),
        new ClassInfo("pedido", typeof(Venda), new Venda { Data = new DateTime(2024, 3, 5), Numero = 42 })
      });
      return text.ToString();
    }

    [Fact]
    public void FillsTagsFromRegisteredGroups()
    {
      // The same tag can appear more than once, and each occurrence is replaced.
      Assert.Equal("Cliente Ana, pedido de 05/03/2024 - Ana",
        Convert("Cliente {cliente.Nome}, pedido de {pedido.Data@dd/MM/yyyy} - {cliente.Nome}", new Cliente { Nome = "Ana" }));
    }

    [Fact]
    public void RejectsUnknownGroupsMalformedTagsAndUnknownProperties()
    {
      Assert.Throws<TagManagerException>(() => Convert("{fornecedor.Nome}"));
      // A tag needs exactly one dot, so both a missing property part and an extra dot are format
      // errors.
      Assert.Throws<TagManagerFormatException>(() => Convert("{pedido}"));
      Assert.Throws<TagManagerFormatException>(() => Convert("{pedido.Data.Dia}"));
      Assert.Throws<TagManagerException>(() => Convert("{pedido.Valor}"));
    }

    [Fact]
    public void NullInstanceFillsEmptyAndARejectedFormatFallsBack()
    {
      // A null instance and a null property value both fill the tag with nothing.
      Assert.Equal("[]", Convert("[{cliente.Nome}]"));
      Assert.Equal("[]", Convert("[{cliente.Nome}]", new Cliente()));
      // The Z format is not valid for an int, so the test expects the plain value 42.
      Assert.Equal("42", Convert("{pedido.Numero@Z}"));
    }
  }
}
