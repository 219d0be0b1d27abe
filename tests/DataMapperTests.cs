/*
 * Specifies how DataMapper.Map copies between objects. It copies values by property name, renames
 * through PropertyMapping and skips ignored names and Browsable(false) properties. Reference
 * properties get new copies, and lists map element by element into lists or arrays. A property
 * whose value cannot be assigned raises unless failures are suppressed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Talberia.Tests
{
  public class Endereco { public string Rua { get; set; } }

  public class Pedido
  {
    public int Numero { get; set; }
    public decimal Total { get; set; }
    public int? Quantidade { get; set; }
    public string Obs { get; set; }
    public string Nome { get; set; }
    public string Segredo { get; set; }
    public Endereco Endereco { get; set; }
    public List<Endereco> Enderecos { get; set; }
    /// <summary>
    /// Browsable(false) keeps this property out of the mapping, so the target's Interno stays 0.
    /// </summary>
    [Browsable(false)] public int Interno { get; set; }
  }

  public class PedidoDto
  {
    public int Numero { get; set; }
    public decimal Total { get; set; }
    public int? Quantidade { get; set; }
    public string Obs { get; set; }
    public string Name { get; set; }
    public string Segredo { get; set; }
    public Endereco Endereco { get; set; }
    public List<Endereco> Enderecos { get; set; }
    public int Interno { get; set; }
  }

  public class NumeroTexto { public string Numero { get; set; } public decimal Total { get; set; } }

  public class DataMapperTests
  {
    private static Pedido NovoPedido(int numero)
    {
      return new Pedido { Numero = numero, Total = 9.5m, Quantidade = 3, Nome = "Ana", Segredo = "x", Endereco = new Endereco { Rua = "Rua A" }, Enderecos = new List<Endereco> { new Endereco { Rua = "Rua B" } }, Interno = 7 };
    }

    [Fact]
    public void CopiesPropertiesByNameWithRenamesAndIgnores()
    {
      var pedido = NovoPedido(42);
      var dto = new PedidoDto();

      // Nome is renamed to Name, and the trailing Segredo is an ignored name, so the target's
      // Segredo stays null.
      DataMapper.Map(pedido, dto, new PropertyMappingcollection { new PropertyMapping("Nome", "Name") }, "Segredo");

      Assert.Equal(42, dto.Numero);
      Assert.Equal(9.5m, dto.Total);
      Assert.Equal(3, dto.Quantidade);
      // The source Obs is null, yet the mapped string comes out empty.
      Assert.Equal(string.Empty, dto.Obs);
      Assert.Equal("Ana", dto.Name);
      Assert.Null(dto.Segredo);
      // Reference properties are copied into new objects rather than sharing the source reference.
      Assert.NotSame(pedido.Endereco, dto.Endereco);
      Assert.Equal("Rua A", dto.Endereco.Rua);
      Assert.Equal("Rua B", Assert.Single(dto.Enderecos).Rua);
      Assert.Equal(0, dto.Interno);
    }

    [Fact]
    public void MapsListsElementByElementIntoListsAndArrays()
    {
      var pedidos = new List<Pedido> { NovoPedido(1), NovoPedido(2) };
      var ignore = new List<string> { "Segredo" };
      var lista = new List<PedidoDto>();
      var vetor = new PedidoDto[2];

      DataMapper.Map(pedidos.GetType(), pedidos, lista, false, true, null, ignore);
      // A list can also fill an array of the same length element by element, nested objects
      // included.
      DataMapper.Map(pedidos, vetor);

      Assert.Equal(new[] { 1, 2 }, lista.ConvertAll(p => p.Numero));
      Assert.Null(lista[0].Segredo);
      Assert.Equal(new List<string> { "Segredo" }, ignore);
      Assert.Equal(2, vetor[1].Numero);
      Assert.Equal("Rua A", vetor[1].Endereco.Rua);
    }

    [Fact]
    public void AFailingPropertyRaisesUnlessSuppressed()
    {
      var pedido = NovoPedido(42);

      // Numero is an int in the source but a string here, so the copy fails with
      // ArgumentException.
      Assert.Throws<System.ArgumentException>(() => DataMapper.Map(pedido, new NumeroTexto()));

      var alvo = new NumeroTexto();
      // Passing true suppresses the failure. The failing property stays null while Total is still
      // copied.
      DataMapper.Map(typeof(Pedido), pedido, alvo, true);
      Assert.Null(alvo.Numero);
      Assert.Equal(9.5m, alvo.Total);
    }
  }
}
