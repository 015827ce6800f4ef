extern alias OpcUaClient;

// The certificate renewal of the OPC UA client library, which is referenced under an alias so that
// its RennoLix.KINGSTAR.OpcUa.Api namespace does not hide the local API's Api class from this
// server's code.
global using CertificateCreator = OpcUaClient::RennoLix.KINGSTAR.OpcUa.CertificateCreator;
