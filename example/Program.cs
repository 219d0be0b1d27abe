/*
 * Runs each utility of the library once on small sample values and prints the result to the
 * console, one line per utility. The calls are independent, except that the same Cliente instance
 * feeds the mapper, the tag template and the truncation step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Talberia.TagManagement;
using Talberia.Utils;

namespace Talberia.Example
{
  public enum Situacao
  {
    [EnumKeyValue("A", "Ativo")] Ativo,
    [EnumKeyValue("I", "Inativo")] Inativo
  }

  public class Cliente
  {
    public string Nome { get; set; }
    public DateTime Cadastro { get; set; }
  }

  public class ClienteDto
  {
    public string Name { get; set; }
    public DateTime Cadastro { get; set; }
  }

  public static class Program
  {
    public static void Main()
    {
      var cliente = new Cliente { Nome = "Ana Souza", Cadastro = new DateTime(2024, 3, 5, 14, 30, 15, 987) };

      var dto = new ClienteDto();
      // Cadastro is copied because both types use that name. Nome reaches Name only through the
      // explicit PropertyMapping.
      DataMapper.Map(cliente, dto, new PropertyMappingcollection { new PropertyMapping("Nome", "Name") });
      Console.WriteLine("DataMapper.Map: Name = {0}, Cadastro = {1:dd/MM/yyyy}", dto.Name, dto.Cadastro);

      Console.WriteLine("EnumKeyValue: GetEnum(\"I\") = {0}, GetValue(Ativo) = {1}, lista = {2} itens",
        EnumKeyValue.GetEnum<Situacao>("I"), EnumKeyValue.GetValue(Situacao.Ativo), EnumKeyValue.GetListValue<Situacao>().Count);

      Console.WriteLine("UnitConverter: {0}, {1}, {2}",
        UnitConverter.FormatBytes(1572864), UnitConverter.FormatMilliseconds(90000), UnitConverter.FormatMeters(2500));

      // The eleven digits fill the eleven 0 slots of the mask, and RemoveMask turns the formatted
      // text back into the bare digits.
      Console.WriteLine("MaskedString: {0} -> {1}", MaskedString.RenderMask("52998224725", "000.000.000-00"), MaskedString.RemoveMask("529.982.247-25"));

      Console.WriteLine("Validations: CPF {0}, CNPJ {1}, e-mail {2}, inteiro {3}",
        Validations.CpfValid("529.982.247-25"), Validations.CnpjValid("11.222.333/0001-81"),
        Validations.EmailValid("ana@empresa.com.br"), Validations.IntegerValid("12a"));

      Console.WriteLine("HashUtil: MD5(abc) = {0}", HashUtil.CalculateMD5(Encoding.ASCII.GetBytes("abc")));

      var texto = new StringBuilder("Cliente {cliente.Nome}, cadastro em {cliente.Cadastro@dd/MM/yyyy}");
      // Each tag is group.property with an optional format after @, and its group must match the
      // name of a registered ClassInfo.
      TagManager.Convert(texto, new ClassInfoCollection { new ClassInfo("cliente", typeof(Cliente), cliente) });
      Console.WriteLine("TagManager: {0}", texto);

      var inner = new MemoryStream(Encoding.ASCII.GetBytes("0123456789"));
      inner.Position = 3;
      // The reader starts where the inner stream stands and stops after the limit, so Position 3
      // with limit 4 yields the bytes 3456 and read is 4.
      var chunk = new ChunkStreamReader(inner, 4);
      var buffer = new byte[10];
      var read = chunk.Read(buffer, 0, buffer.Length);
      Console.WriteLine("ChunkStreamReader: {0}", Encoding.ASCII.GetString(buffer, 0, read));

      InternalDateTime.Update(new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc));
      Console.WriteLine("InternalDateTime: UtcNow = {0:yyyy-MM-dd HH:mm:ss}, IsRemote = {1}", InternalDateTime.UtcNow, InternalDateTime.IsRemote);

      // With no argument the whole fraction is dropped, so the 987 ms print as .000.
      Console.WriteLine("TruncateMilliseconds: {0:HH:mm:ss.fff}", cliente.Cadastro.TruncateMilliseconds());

      using (var bitmap = new Bitmap(8, 8))
      using (var copy = bitmap.Copy())
      {
        Console.WriteLine("BitmapExtension.Copy: {0}x{1}", copy.Width, copy.Height);
      }

      var access = new AuthorizationAccess { Username = "usuario", Password = "senha", Authenticate = true };
      // With Authenticate set, the action runs under a logon made with these credentials, and a
      // refused logon raises before the action runs.
      NetworkAuthentication.RunAuthenticated(access, () => Console.WriteLine("RunAuthenticated: ação executada como {0}", access.Username));

      Console.WriteLine("NetworkUtil: localhost local = {0}", NetworkUtil.IsLocalIpAddress("localhost"));
    }
  }
}
