// Stand-in for the randomuser.me people API: per-nationality word lists and the random person maker.
using System.Globalization;
using System.Text.Json.Nodes;

namespace PeopleApi;

/// <summary>One nationality. Lists are comma separated; in patterns '#' is a digit and '@' an upper-case letter.</summary>
record Nation(string Country, string Male, string Female, string Last, string Cities, string States, string Streets,
    string Postcode, string Phone, string IdName, string IdValue);

static class Nations
{
    // Postcodes of these nationalities are JSON strings; the others are JSON numbers.
    public static readonly HashSet<string> TextPostcode = ["gb", "ca", "nl", "ie", "nz", "br", "ua", "rs"];

    public static readonly Dictionary<string, Nation> All = new()
    {
        ["au"] = new("Australia", "Jack,Oliver,Noah,William,Lucas,Thomas", "Charlotte,Olivia,Ava,Mia,Chloe,Ruby", "Smith,Jones,Williams,Brown,Wilson,Taylor", "Sydney,Melbourne,Brisbane", "New South Wales,Victoria,Queensland", "George Street,Collins Street,Queen Street", "####", "0#-####-####", "TFN", "#########"),
        ["br"] = new("Brazil", "João,Antônio,Lúcio,Sérgio,Caíque,Vitório", "Ana,Letícia,Luíza,Mônica,Júlia,Cecília", "Silva,Araújo,Gonçalves,Conceição,Peixoto,Ribeiro", "São Paulo,Belo Horizonte,Recife", "São Paulo,Minas Gerais,Pernambuco", "Rua São João,Avenida Paulista,Rua da Glória", "#####-###", "(##) ####-####", "CPF", "###.###.###-##"),
        ["ca"] = new("Canada", "Liam,Nathan,Félix,Logan,Ethan,Noah", "Emma,Chloé,Olivia,Léa,Maëlle,Sophie", "Tremblay,Gagnon,Roy,Côté,Wilson,Martin", "Toronto,Montréal,Vancouver", "Ontario,Québec,British Columbia", "Rue Principale,King Street,Maple Avenue", "@#@ #@#", "###-###-####", "SIN", "### ### ###"),
        ["ch"] = new("Switzerland", "Luca,Noah,Lionel,Aurélien,Matthias,Jérôme", "Léa,Sophie,Anja,Chloé,Nadine,Mélanie", "Müller,Meier,Schmid,Keller,Favre,Rochat", "Zürich,Genève,Bern", "Zürich,Genève,Bern", "Bahnhofstrasse,Rue du Rhône,Marktgasse", "####", "07# ### ## ##", "AVS", "756.####.####.##"),
        ["de"] = new("Germany", "Jürgen,Lukas,Jörg,Matthias,Günter,Felix", "Anna,Lena,Käthe,Sophie,Jördis,Helga", "Müller,Schröder,Schäfer,Weiß,Köhler,Becker", "Berlin,München,Köln", "Berlin,Bayern,Nordrhein-Westfalen", "Hauptstraße,Gartenstraße,Schulstraße", "#####", "0###-#######", "SVNR", "## ###### @ ###"),
        ["dk"] = new("Denmark", "Søren,Mads,Frederik,Jørgen,Rasmus,Anders", "Freja,Ida,Sofie,Mathilde,Astrid,Signe", "Jensen,Nielsen,Hansen,Pedersen,Sørensen,Møller", "København,Århus,Odense", "Hovedstaden,Midtjylland,Syddanmark", "Nørregade,Vestergade,Østergade", "####", "########", "CPR", "######-####"),
        ["es"] = new("Spain", "José,Álvaro,Jesús,Raúl,Andrés,Iván", "María,Lucía,Inés,Sofía,Begoña,Ángela", "García,Fernández,López,Martínez,Sánchez,Gómez", "Madrid,Sevilla,Valencia", "Comunidad de Madrid,Andalucía,Comunidad Valenciana", "Calle Mayor,Calle de Alcalá,Avenida de América", "#####", "9##-###-###", "DNI", "########-@"),
        ["fi"] = new("Finland", "Väinö,Eetu,Jyrki,Onni,Mikko,Elias", "Aino,Sanni,Elsa,Siiri,Pihla,Kerttu", "Mäkinen,Virtanen,Korhonen,Nieminen,Hämäläinen,Järvinen", "Helsinki,Tampere,Turku", "Uusimaa,Pirkanmaa,Varsinais-Suomi", "Hämeenkatu,Mannerheimintie,Aleksanterinkatu", "#####", "0#-###-###", "HETU", "######-###@"),
        ["fr"] = new("France", "Jean,Théo,Loïc,Mathéo,Gaël,Jérôme", "Léa,Chloé,Zoé,Anaïs,Maëlle,Hélène", "Dupont,Lefèvre,Rousseau,Girard,Bérard,Mercier", "Lyon,Marseille,Bordeaux", "Rhône,Bouches-du-Rhône,Gironde", "Rue de la Paix,Rue Victor-Hugo,Avenue Jean-Jaurès", "#####", "0#-##-##-##-##", "INSEE", "#############"),
        ["gb"] = new("United Kingdom", "Oliver,Harry,George,Jack,Charlie,Alfie", "Amelia,Olivia,Isla,Emily,Poppy,Jessica", "Smith,Jones,Taylor,Brown,Evans,Walker", "London,Manchester,Leeds", "Greater London,Greater Manchester,West Yorkshire", "High Street,Station Road,Church Lane", "@@# #@@", "01###-######", "NINO", "@@ ## ## ## @"),
        ["ie"] = new("Ireland", "Seán,Cian,Oisín,Darragh,Pádraig,Conor", "Aoife,Siobhán,Niamh,Róisín,Caoimhe,Saoirse", "Murphy,Kelly,O'Sullivan,Walsh,Byrne,O'Brien", "Dublin,Cork,Galway", "Dublin,Cork,Galway", "O'Connell Street,Grafton Street,Main Street", "@## @###", "0##-###-####", "PPS", "#######@"),
        ["in"] = new("India", "आरव,विवान,अर्जुन,रोहन,कबीर,राहुल", "अनन्या,प्रिया,दीया,ईशा,सान्वी,कविता", "शर्मा,वर्मा,पटेल,सिंह,गुप्ता,कुमार", "Mumbai,Delhi,Bengaluru", "Maharashtra,Delhi,Karnataka", "MG Road,Park Street,Nehru Road", "######", "9#########", "UIDAI", "############"),
        ["ir"] = new("Iran", "علی,محمد,حسین,رضا,امیر,مهدی", "فاطمه,زهرا,مریم,نگار,سارا,پریا", "محمدی,حسینی,رضایی,احمدی,کریمی,موسوی", "تهران,اصفهان,شیراز", "تهران,اصفهان,فارس", "خیابان آزادی,خیابان ولیعصر,خیابان شریعتی", "#####", "0##-########", "MELLI", "##########"),
        ["mx"] = new("Mexico", "José,Alejandro,Andrés,Raúl,Ángel,Jesús", "Guadalupe,Sofía,Lucía,Mónica,Ximena,Verónica", "Hernández,García,Martínez,López,González,Pérez", "Ciudad de México,Guadalajara,Monterrey", "Ciudad de México,Jalisco,Nuevo León", "Avenida Juárez,Calle Hidalgo,Paseo de la Reforma", "#####", "(6##) ### ####", "NSS", "## ## ## #### #"),
        ["nl"] = new("Netherlands", "Daan,Sem,Lucas,Bram,Thijs,Jesse", "Emma,Julia,Sanne,Fleur,Anouk,Lotte", "de Jong,Jansen,de Vries,van den Berg,Bakker,Visser", "Amsterdam,Rotterdam,Utrecht", "Noord-Holland,Zuid-Holland,Utrecht", "Kerkstraat,Dorpsstraat,Molenweg", "#### @@", "(0##) #######", "BSN", "########"),
        ["no"] = new("Norway", "Ole,Bjørn,Håkon,Øyvind,Sindre,Magnus", "Ingrid,Solveig,Åse,Kari,Sigrid,Marte", "Hansen,Johansen,Olsen,Løken,Bråthen,Nygård", "Oslo,Bergen,Tromsø", "Oslo,Vestland,Troms", "Storgata,Kirkeveien,Møllergata", "####", "########", "FN", "###########"),
        ["nz"] = new("New Zealand", "Jack,Liam,Oliver,Nikau,Tama,Hunter", "Charlotte,Isla,Aroha,Ruby,Olivia,Mere", "Smith,Wilson,Williams,Ngata,Taylor,Walker", "Auckland,Wellington,Christchurch", "Auckland,Wellington,Canterbury", "Queen Street,Lambton Quay,Colombo Street", "####", "(0##)-###-####", "IRD", "###-###-###"),
        ["rs"] = new("Serbia", "Милан,Стефан,Никола,Лазар,Марко,Душан", "Ана,Милица,Јована,Драгана,Јелена,Тамара", "Јовановић,Петровић,Николић,Марковић,Ђорђевић,Стојановић", "Београд,Нови Сад,Ниш", "Београд,Јужнобачки,Нишавски", "Кнеза Милоша,Булевар ослобођења,Његошева", "#####", "0##-####-###", "SID", "#########"),
        ["tr"] = new("Turkey", "Mehmet,Mustafa,Ömer,Çağlar,Doğan,Burak", "Ayşe,Elif,Zeynep,Gülşen,Özlem,Şule", "Yılmaz,Kaya,Demir,Şahin,Çelik,Öztürk", "İstanbul,Ankara,İzmir", "İstanbul,Ankara,İzmir", "Atatürk Cd,Cumhuriyet Cd,İstiklal Cd", "#####", "(###)-###-####", "TCKN", "###########"),
        ["ua"] = new("Ukraine", "Олександр,Андрій,Богдан,Тарас,Дмитро,Ярослав", "Олена,Оксана,Ірина,Наталія,Соломія,Юлія", "Шевченко,Коваленко,Бондаренко,Ткаченко,Мельник,Кравченко", "Київ,Львів,Одеса", "Київська,Львівська,Одеська", "вулиця Хрещатик,вулиця Шевченка,проспект Миру", "#####", "(0##) ###-####", "RNOKPP", "##########"),
        ["us"] = new("United States", "James,Michael,Robert,David,Daniel,Joseph", "Mary,Jennifer,Linda,Emily,Sarah,Jessica", "Smith,Johnson,Miller,Davis,Garcia,Wilson", "Austin,Denver,Portland", "Texas,Colorado,Oregon", "Main Street,Oak Street,Pine Street", "#####", "(###) ###-####", "SSN", "###-##-####"),
    };
}

static class People
{
    static readonly string[] Adjectives = "blue,red,happy,lazy,silver,tiny,crazy,brown,golden,heavy".Split(',');
    static readonly string[] Animals = "cat,dog,bird,fish,lion,bear,wolf,frog,swan,tiger".Split(',');
    static readonly string[] Passwords = "sunshine,dragon,monkey,letmein,shadow,master,qwerty,freedom,summer,tigger".Split(',');
    static readonly string[] FemaleTitles = ["Ms", "Mrs", "Miss"];
    static Random R => Random.Shared;

    public static JsonObject Make(string gender, string nat)
    {
        var n = Nations.All[nat];
        var male = gender == "male";
        string first = Pick(male ? n.Male : n.Female), last = Pick(n.Last);
        var postcode = Fill(n.Postcode);
        var now = DateTime.UtcNow;
        var dob = now.AddDays(-R.Next(18 * 365 + 5, 78 * 365)).AddSeconds(-R.Next(86400));
        var registered = now.AddDays(-R.Next(30, 20 * 365)).AddSeconds(-R.Next(86400));
        var folder = male ? "men" : "women";
        var picture = R.Next(100);
        // Unlike randomuser.me, whose people also carry location coordinates and a timezone, and
        // login salt, md5, sha1 and sha256 values, this object has none of those fields.
        return new JsonObject
        {
            ["gender"] = gender,
            ["name"] = new JsonObject { ["title"] = male ? "Mr" : FemaleTitles[R.Next(3)], ["first"] = first, ["last"] = last },
            ["location"] = new JsonObject
            {
                ["street"] = new JsonObject { ["number"] = R.Next(1, 10000), ["name"] = Pick(n.Streets) },
                ["city"] = Pick(n.Cities), ["state"] = Pick(n.States), ["country"] = n.Country,
                ["postcode"] = Nations.TextPostcode.Contains(nat) ? postcode : int.Parse(postcode),
            },
            ["email"] = $"{first}.{last}@example.com".Replace(" ", "").ToLowerInvariant(),
            ["login"] = new JsonObject
            {
                ["uuid"] = Guid.NewGuid().ToString(),
                ["username"] = Adjectives[R.Next(Adjectives.Length)] + Animals[R.Next(Animals.Length)] + R.Next(100, 1000),
                ["password"] = Passwords[R.Next(Passwords.Length)],
            },
            ["dob"] = Date(dob, now),
            ["registered"] = Date(registered, now),
            ["phone"] = Fill(n.Phone),
            ["cell"] = Fill(n.Phone),
            ["id"] = new JsonObject { ["name"] = n.IdName, ["value"] = Fill(n.IdValue) },
            ["picture"] = new JsonObject
            {
                ["large"] = $"https://randomuser.me/api/portraits/{folder}/{picture}.jpg",
                ["medium"] = $"https://randomuser.me/api/portraits/med/{folder}/{picture}.jpg",
                ["thumbnail"] = $"https://randomuser.me/api/portraits/thumb/{folder}/{picture}.jpg",
            },
            ["nat"] = nat.ToUpperInvariant(),
        };
    }

    static string Pick(string list) { var items = list.Split(','); return items[R.Next(items.Length)]; }

    /// <summary>Replaces '#' by a digit (the first one non-zero) and '@' by an upper-case letter.</summary>
    static string Fill(string pattern) => string.Concat(pattern.Select((c, i) => c switch
    {
        '#' => (char)('0' + (i == 0 ? R.Next(1, 10) : R.Next(10))),
        '@' => (char)('A' + R.Next(26)),
        _ => c,
    }));

    static JsonObject Date(DateTime date, DateTime now)
    {
        var age = now.Year - date.Year;
        if (now < date.AddYears(age)) age--;
        return new JsonObject { ["date"] = date.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture), ["age"] = age };
    }
}
