<?php
/*
 * The core of every plugin that WP Auto Links generates. The plugin's main file defines the
 * PLB2_* constants and calls init(). The site owner writes one keyword|URL pair a line on the
 * settings page, and each keyword in a post becomes a link to its URL.
 */
class plb2_core
{
    const OPTION = 'plb2_links';

    public function init()
    {
        add_action('admin_init', array($this, 'register_settings'));
        add_action('admin_menu', array($this, 'add_page'));
        add_filter('the_content', array($this, 'link_keywords'));
    }

    public function register_settings()
    {
        register_setting('plb2', self::OPTION);
    }

    public function add_page()
    {
        add_options_page(PLB2_NAME, PLB2_NAME, 'manage_options', 'plb2', array($this, 'show_page'));
    }

    public function show_page()
    {
        echo '<div class="wrap"><h1>' . esc_html(PLB2_NAME) . '</h1>';
        echo '<p><a href="' . esc_url(PLB2_HELP_URL) . '">' . esc_html(PLB2_HELP_ANCHOR) . '</a></p>';
        if (PLB2_IFRAME_POSTION == 'TOP' || PLB2_IFRAME_POSTION == 'BOTH')
        {
            $this->show_iframe();
        }
        echo '<form method="post" action="options.php">';
        settings_fields('plb2');
        echo '<p>One keyword|URL pair a line:</p>';
        echo '<textarea name="' . self::OPTION . '" rows="10" cols="60">' . esc_textarea(get_option(self::OPTION, '')) . '</textarea>';
        submit_button();
        echo '</form>';
        if (PLB2_IFRAME_POSTION == 'BOTTOM' || PLB2_IFRAME_POSTION == 'BOTH')
        {
            $this->show_iframe();
        }
        echo '</div>';
    }

    private function show_iframe()
    {
        echo '<iframe src="' . esc_url(PLB2_IFRAME_URL) . '" width="' . esc_attr(PLB2_IFRAME_WIDTH) .
            '" height="' . esc_attr(PLB2_IFRAME_HEIGHT) . '" frameborder="' . esc_attr(PLB2_IFRAME_FRAMEBORDER) .
            '" scrolling="' . esc_attr(PLB2_IFRAME_SCROLLING) . '"></iframe>';
    }

    //links each whole-word, case-insensitive match of a keyword, in the text between tags only
    public function link_keywords($content)
    {
        $links = array();
        foreach (preg_split('/\r\n|\r|\n/', get_option(self::OPTION, '')) as $line)
        {
            $pair = explode('|', $line, 2);
            if (count($pair) == 2 && trim($pair[0]) != '')
            {
                $links[strtolower(trim($pair[0]))] = trim($pair[1]);
            }
        }
        if (empty($links))
        {
            return $content;
        }

        $words = array();
        foreach (array_keys($links) as $word)
        {
            $words[] = preg_quote($word, '/');
        }
        $pattern = '/\b(' . implode('|', $words) . ')\b/i';
        $parts = preg_split('/(<[^>]*>)/', $content, -1, PREG_SPLIT_DELIM_CAPTURE);
        for ($i = 0; $i < count($parts); $i += 2)
        {
            $parts[$i] = preg_replace_callback($pattern, function ($match) use ($links)
            {
                return '<a href="' . esc_url($links[strtolower($match[1])]) . '">' . $match[1] . '</a>';
            }, $parts[$i]);
        }
        return implode('', $parts);
    }
}
