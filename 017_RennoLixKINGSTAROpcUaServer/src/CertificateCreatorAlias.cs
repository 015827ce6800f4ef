extern alias OpcUaClient;

// The certificate renewal is built once, in the OPC UA client library. That library is referenced
// under an alias so that its RennoLix.KINGSTAR.OpcUa.Api namespace does not hide the local API's
// Api class from this server's code.
global using CertificateCreator = OpcUaClient::RennoLix.KINGSTAR.OpcUa.CertificateCreator;
