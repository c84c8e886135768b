CREATE TABLE LeitorFacial (
    IdLeitorFacial INTEGER PRIMARY KEY,
    NumeroSerial TEXT,
    Descricao TEXT,
    Ip TEXT,
    Status BOOLEAN,
    Sincronizado BOOLEAN,
    Gmt INTEGER,
    UsuarioAdmin TEXT,
    SenhaAdmin TEXT,
    UltimaSincronizacao TEXT
);

CREATE TABLE PessoaLeitorFacial (
    idLeitorFacial INTEGER,
    personId TEXT,
    cartao TEXT,
    nome TEXT,
    TipoCartao INTEGER,
    DataFoto TEXT,
    CPF TEXT
);

CREATE TABLE Comandos (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    idLeitorFacial INTEGER,
    IdTipoFacial INTEGER,
    idUsuario INTEGER,
    personId TEXT,
    Cartao TEXT,
    Nome TEXT,
    Admin BOOLEAN
);

CREATE TABLE Feriados (
    idLeitorFacial INTEGER,
    data TEXT
);
