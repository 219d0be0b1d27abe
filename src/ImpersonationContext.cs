using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Permissions;

namespace Talberia
{
    /// <summary>
    /// Implementa o contexto de aceitacao atraves do objeto WindowsIdentity.Impersonate. Com esta implementacao
    /// sera possivel executar determinadas tarefas que necessitam de credenciais. Esta classe deve ser usada 
    /// atraves de statement using e passado de parametro o usuario de dominio e a senha. 
    /// O formato do usuario nos sistemas windows: DOMAIN\USERNAME ou USERNAMENAME@COMPUTER.DOMAIN.LOCAL
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed class ImpersonationContext : IImpersonationContext, IDisposable
    {
        /// <summary>
        /// Guards Dispose so its release steps run at most once per instance.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Executa o logon em um dominio no sistema operacional. Este procedimento receber as credenciais do Dominio, Usuario e Senha
        /// onde tambem receber os tipos de Logon e a forma de provider do logon. Como resultado da operacao executada,
        /// este metodo ira preencher o token que sera usado
        /// </summary>
        /// <param name="lpszUsername">string - Endereco do usuario</param>
        /// <param name="lpszDomain">string - Endereco do dominio</param>
        /// <param name="lpszPassword">string - Senha do usuario</param>
        /// <param name="dwLogonType">LogonType - Tipo de logon na rede</param>
        /// <param name="dwLogonProvider">LogonProvider - Tipo de conversao de logon na rede</param>
        /// <param name="phToken">out IntPtr - Token de acesso</param>
        /// <returns>bool - Sucesso do logon</returns>
        [DllImport("advapi32.dll", EntryPoint = "LogonUserW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(
            string lpszUsername, 
            string lpszDomain, 
            string lpszPassword, 
            LogonType dwLogonType, 
            LogonProvider dwLogonProvider, 
            ref IntPtr phToken);

        /// <summary>
        /// Fecha o objeto que gerencia o handle do sistema operacional
        /// </summary>
        /// <param name="handle">IntPtr - Handle do objeto para desalocar</param>
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        public static extern bool CloseHandle(IntPtr handle);

        #region [ Propriedades ]
        /// <summary>
        /// Retorna o endereco do dominio que o operador logou na rede
        /// </summary>
        public string Domain
        {
            get;
            private set;
        }

        /// <summary>
        /// Retorna o endereco do usuario que logou na rede
        /// </summary>
        public string Username
        {
            get;
            private set;
        }

        /// <summary>
        /// Retorna a senha do operador
        /// </summary>
        public string Password
        {
            get;
            private set;
        }

        /// <summary>
        /// Retorna o token gerado no momento em que o operador fez o logon
        /// </summary>
        public IntPtr Token
        {
            get;
            private set;
        }

        /// <summary>
        /// Retorna o objeto com as informacoes do usuario logado
        /// </summary>
        public WindowsIdentity Identity
        {
            get;
            private set;
        }

        /// <summary>
        /// Retorna o objeto que representa o contexto de aceitacao
        /// </summary>
        public WindowsImpersonationContext Context
        {
            get;
            private set;
        }

        /// <summary>
        /// Indica que esta rodando o contexto de aceitacao
        /// </summary>
        private bool IsInContext
        {
            get
            {
                // This is true only between an Enter and the matching Leave, because Enter sets
                // Context and Leave clears it.
                return Context != null;
            }
        }
        #endregion

        /// <summary>
        /// Construtor da classe
        /// </summary>
        /// <param name="domain">string - Dominio da rede onde o logon sera executado</param>
        /// <param name="username">string - Usuario da rede que a conexao sera efetuada</param>
        /// <param name="password">string - Senha do usuario</param>
        /// <param name="logonType">LogonType - Tipo de logon na rede</param>
        /// <param name="logonProvider">LogonProvider - Tipo de conversao de logon na rede</param>
        public ImpersonationContext(
            string domain, 
            string username, 
            string password,
            LogonType logonType = LogonType.NewCredentials, 
            LogonProvider logonProvider = LogonProvider.WinNT50)
        {
            // Null and empty values are both rejected with ArgumentNullException before any logon
            // is tried.
            if (string.IsNullOrEmpty(username))
                throw new ArgumentNullException("username",
                    "O parametro username deve ser informado");

            // An empty password is refused here, even for an account that might accept one.
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password",
                    "O parametro password deve ser informado");

            // A null or empty domain becomes ".", which makes LogonUser check the account against
            // the local account database only.
            this.Domain = string.IsNullOrEmpty(domain) ? "." : domain;
            this.Username = username;
            this.Password = password;

            // The token starts at zero. If LogonUser fails, the exception leaves Token at zero and
            // Identity null, so Dispose and the finalizer skip CloseHandle.
            IntPtr token = IntPtr.Zero;
            // Inicia o processo de login atraves do metodo nativo do Advapi32
            if (!LogonUser(this.Username, this.Domain, this.Password, logonType, logonProvider, ref token))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            // Salva o token gerado no processo de logon
            this.Token = token;

            // Obtem as informacoes do usuario logado
            this.Identity = new WindowsIdentity(this.Token);
        }

        /// <summary>
        /// Inicia o contexto de aceitacao no windows
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void Enter()
        {
            // Only one level of impersonation is held. A second Enter keeps the first context, so
            // a single Leave reverts both calls.
            if (this.IsInContext) // Caso ja esteja em um contexto de aceitacao, aborta o processamento
                return;

            // Ativa o contexto de aceitacao
            this.Context = this.Identity.Impersonate();
        }

        /// <summary>
        /// Finaliza o contexto de aceitacao
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void Leave()
        {
            // Leave without a prior Enter does nothing, which lets Dispose call it without
            // checking.
            if (!this.IsInContext) // Caso não esteja em um contexto de aceitacao, aborta o processamento
                return;

            // Undo restores the thread's previous identity before the context is disposed.
            // Clearing Context makes IsInContext false again, so a later Enter can impersonate
            // anew.
            if (this.Context != null)
            {
                // Saindo do contexto de aceitacao
                this.Context.Undo();
                // Destruindo o objeto de contexto
                this.Context.Dispose();
                // Apaga a referencia do objeto na memória
                this.Context = null;
            }
        }

        #region [ Equals ]
        /// <summary>
        /// Sobrecarga do metodo para execucao da comparacao entre os dois objetos
        /// </summary>
        /// <param name="obj">object - Objeto que sera comparado com outro</param>
        /// <returns>bool - Retorna true caso os objetos sejam equivalentes, caso contrario retorna false</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The type must match exactly, so another IImpersonationContext implementation is
            // never equal here, even though the static overload would compare it.
            if (!this.GetType().Equals(obj.GetType()))
                return false;

            // The static overload compares Domain, Username and Password with ordinal,
            // case-sensitive string equality. For example, "CORP" and "corp" are not equal.
            return Equals(this, obj as IImpersonationContext);
        }

        /// <summary>
        /// Executa a consistencia entre os dois objetos de contexto autenticados. Esta sobrecarga do Equals é estatica
        /// e ira verificar se esses objetos fazem refencias a mesma coisa.
        /// </summary>
        /// <param name="instance1">IImpersonationContext - Objeto de contexto de aceitacao que sera checado</param>
        /// <param name="instance2">IImpersonationContext - Objeto de contexto de aceitacao que sera checado</param>
        /// <returns>bool - True caso os dominio/usuario/senha sejam o mesmo objeto. False caso contrario</returns>
        public static bool Equals(IImpersonationContext instance1, IImpersonationContext instance2)
        {
            // Either side being null gives false, including when both are null.
            if (instance1 == null || instance2 == null)
                return false;

            if (!instance1.Domain.Equals(instance2.Domain))
                return false;

            if (!instance1.Username.Equals(instance2.Username))
                return false;

            if (!instance1.Password.Equals(instance2.Password))
                return false;

            return true;
        }
        #endregion

        #region [ Dispose ]
        /// <summary>
        /// Libera os recursos de memoria
        /// </summary>
        public void Dispose()
        {
            // The finalizer passes false, so Leave is only called from an explicit Dispose,
            // normally on the thread that entered. Disposing on another thread skips nothing but
            // reverts that thread's context object.
            Dispose(true);
        }

        /// <summary>
        /// Sobrecarga do principal metodo para liberar a memoria
        /// </summary>
        /// <param name="isDisposing">bool - Indica se o contexto de aceitacao tambem deve ser finalizado</param>
        public void Dispose(bool isDisposing)
        {
            if (this.disposed)
                return;

            // The flag is set before any release, so repeated Dispose calls, or the finalizer
            // after Dispose, never close the handle twice.
            this.disposed = true;

            // Verificando o que precisa ser desalocado
            if (isDisposing)
            {
                // Desalocando de memoria o contexto de aceitacao
                this.Leave();
            }

            // Liberando de memoria a identidade do windows no objeto
            if (this.Identity != null)
                this.Identity.Dispose();

            // The token returned by LogonUser belongs to this instance and is closed only here,
            // after the identity built from it has been disposed.
            if (this.Token != IntPtr.Zero)   // Caso tenho usado o token, fechando o mesmo
                CloseHandle(this.Token);

            // Evita que o destrutor seja chamado novamente
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destrutor da classe
        /// </summary>
        ~ImpersonationContext()
        {
            // Chama o dispose da classe para liberar os recursos de memoria
            Dispose(false);
        }
        #endregion
    }
}
