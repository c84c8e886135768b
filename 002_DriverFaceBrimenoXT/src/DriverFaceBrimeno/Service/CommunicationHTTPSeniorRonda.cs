/*
 * Fetches the person list and single photos from the Senior Ronda HTTP service. Each request first
 * calls ResetHeader to build a new HttpClient from the stored registry settings. It uses that
 * client once inside a using block and logs the endpoint and a shortened response to the
 * CommunicationSenior log. Errors inside the request are logged and turned into an empty or null
 * result instead of reaching the caller.
 */
using DriverFaceBrimeno.Entity;
using Newtonsoft.Json;
using RegistroDriverFace;
using System.Net.Http.Headers;

namespace DriverFaceBrimeno.Service
{
    internal class CommunicationHTTPSeniorRonda
    {
        RegistroConf reg;
        HttpClient httpClient;
        /// <summary>
        /// Fixed base64 fragment used by SearchPhoto; a photo whose encoded text matches it at that
        /// position is reported as missing.
        /// </summary>
        string photoEmpty = "PlEDAAEAAAABAAAAAAAAAAD////l5eWZmZkAAAD/2wBDAAIBAQ";
        public CommunicationHTTPSeniorRonda(RegistroConf record)
        {
            this.reg = record;
        }
        /// <summary>
        /// A new client is needed for each request because the using blocks below dispose the
        /// previous one; the base address is plain http with the host and communication port from
        /// the settings.
        /// </summary>
        void ResetHeader()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri($"http://{reg.IpServidorSenior}:{reg.PortaComunicacaoSenior}");
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        internal async Task<List<PersonRonda>> ListPersons()
        {
            string endpoint = "servlet/pessoas/data/";
            List<PersonRonda> persons = new List<PersonRonda>();
            // Called outside the try, so a malformed host or port in the settings throws to the
            // caller.
            ResetHeader();
            try
            {
                using (httpClient)
                {
                    Utils.LogSenior("[ENDPOINT]: " + httpClient.BaseAddress?.ToString() + endpoint, "");

                    HttpResponseMessage response = await httpClient.GetAsync(endpoint);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseData = await response.Content.ReadAsStringAsync();

                        Utils.LogSenior("[RESPOSTA]: " + responseData.Replace("\n","").Replace(" ",""), "");
                        // Deserializa a resposta JSON em objetos C#, se necessário
                        persons = JsonConvert.DeserializeObject<People>(responseData).listaPessoas;
                        Utils.LogInfo($"[{persons.Count}] usuários cadastrados na base da Senior", "");
                        return persons;
                    }
                    else
                    {
                        // On a non-success status, the error is logged and the empty list is
                        // returned.
                        Utils.LogError($"Erro na solicitação. [CommunicationHTTP/ListDevice]" + (response.StatusCode.ToString() != "" ? $"Código de status: {response.StatusCode.ToString()}" : ""));
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, $"Erro ao fazer requisição da lista de pessoas com facial no Senior Ronda. [CommunicationHTTPSeniorRonda/ListPersons]");
            }
            return persons;
        }
        internal async Task<byte[]> SearchPhoto(string idPerson)
        {
            string endpoint = $"servlet/fotos/?idtpes=" + idPerson;
            byte[] photo = null;
            ResetHeader();
            try
            {
                using (httpClient)
                {
                    Utils.LogSenior("[ENDPOINT]: " + httpClient.BaseAddress?.ToString() + endpoint, "");

                    HttpResponseMessage response = await httpClient.GetAsync(endpoint);

                    if (response.IsSuccessStatusCode)
                    {
                        var data = await response.Content.ReadAsStreamAsync();

                        photo = new byte[data.Length];
                        await data.ReadAsync(photo, 0, photo.Length);

                        string fotoBase64 = Convert.ToBase64String(photo);

                        // Characters 100 to 149 of the base64 text are compared with photoEmpty,
                        // and a match returns null; text shorter than 150 characters makes
                        // Substring throw, which the catch turns into null.
                        if (fotoBase64.Substring(100, 50) == photoEmpty)
                            return null;

                        // Logs only characters 3900 to 3999 of the base64 text; Math.Min clamps
                        // both ends, so text of length 2000 gives the slice [2000..2000] and logs
                        // nothing between the dots.
                        Utils.LogSenior($"[RESPOSTA]: ..." + fotoBase64[Math.Min(3900, fotoBase64.Length)..Math.Min(4000, fotoBase64.Length)] + "...", "");
                    }
                    else
                    {
                        Utils.LogError($"Erro na solicitação. [CommunicationHTTP/SearchPhoto]" + (response.StatusCode.ToString() != "" ? $"Código de status: {response.StatusCode.ToString()}" : ""));
                    }
                }
                // On a non-success status, photo is still null, so null is returned.
                return photo;
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, $"Erro ao fazer requisição de foto [id: {idPerson}] no Senior Ronda. [CommunicationHTTPSeniorRonda/SearchPhoto]");
                return null;
            }
        }
    }
}
