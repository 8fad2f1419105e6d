using System;

//Este namespace é usado para a comunicação via TCP
namespace Client
{
    //Classe que guarda a informação de um ficheiro no servidor
    public class FicheiroInformacao
    {
        //status do documento, resposta do servidor, caso este devolva informações sobre o documento, será 1 ou superior
        //caso seja -2, significa erro no lado do cliente, e consequentemente foi feita a captura da exceção
        //caso seja -3, significa que o servidor não foi encontrado/indicado
        public int status; 
        //Mensagem de erro resultante de uma captura de excessão do lado do cliente
        public string exceptionerror;
        //Nome do ficheiro
        public string name;
        //Versão do ficheiro
        public string ver;
        //Tamanho do ficheiro
        public long size;
        //Data da última modificação do ficheiro
        public DateTime data;
        //1 se o wsuporte.exe do servidor for mais recente do que a última instalação registada na máquina, senão 0
        public int suporte;
        //1 se o wactualizacoes.exe do servidor for mais recente do que a última instalação registada na máquina, senão 0
        public int wactualizacoes;
    }

}
