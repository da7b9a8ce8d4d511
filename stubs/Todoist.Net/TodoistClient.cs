// Stands in for the called part of the Todoist.Net client: TodoistClient's Items, Labels and Projects
// (real HTTP with the bearer token to TODOIST_BASE_ADDRESS, by default the service's own) and the models.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Todoist.Net.Models;

namespace Todoist.Net
{
    public class TodoistClient
    {
        public TodoistClient(string token)
        {
            var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("TODOIST_BASE_ADDRESS") ?? "https://api.todoist.com/") };
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            Items = new TodoistService<Item>(http, "items");
            Labels = new TodoistService<Label>(http, "labels");
            Projects = new TodoistService<Project>(http, "projects");
        }

        public TodoistService<Item> Items { get; }
        public TodoistService<Label> Labels { get; }
        public TodoistService<Project> Projects { get; }
    }

    public class TodoistService<T>
    {
        private readonly HttpClient _http;
        private readonly string _path;

        public TodoistService(HttpClient http, string path)
        {
            _http = http;
            _path = path;
        }

        // Not resumed on the caller's context, so a UI thread may block on it.
        public async Task<IEnumerable<T>> GetAsync()
        {
            using (var response = await _http.GetAsync(_path).ConfigureAwait(false))
            {
                if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                {
                    throw new HttpRequestException("Todoist refused the API token (" + (int)response.StatusCode + " " + response.ReasonPhrase + ").");
                }
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<List<T>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}

namespace Todoist.Net.Models
{
    /// <summary>
    /// A Todoist id: equal when the numbers are, a bare number in JSON.
    /// </summary>
    public struct ComplexId
    {
        public ComplexId(long id)
        {
            PersistentId = id;
        }

        public long PersistentId { get; }

        public static implicit operator ComplexId(long id) => new ComplexId(id);

        public override string ToString() => PersistentId.ToString(CultureInfo.InvariantCulture);
    }

    public class Item
    {
        public string Content { get; set; }
        public bool IsChecked { get; set; }
        public bool IsDeleted { get; set; }
        public int ChildOrder { get; set; }
        public ComplexId ProjectId { get; set; }
        public DueDate DueDate { get; set; }
        public List<ComplexId> Labels { get; set; } = new List<ComplexId>();
    }

    /// <summary>
    /// "yyyy-MM-dd" is a whole day; "yyyy-MM-ddTHH:mm:ss" has a time.
    /// </summary>
    public class DueDate
    {
        [JsonProperty("date")]
        private string _date;

        public DateTime? Date => _date == null ? null : DateTime.Parse(_date, CultureInfo.InvariantCulture);
        public bool IsFullDay => _date?.Contains("T") != true;
    }

    public class Label
    {
        public ComplexId Id { get; set; }
        public string Name { get; set; }
    }

    public class Project
    {
        public ComplexId Id { get; set; }
        public string Name { get; set; }
    }
}
